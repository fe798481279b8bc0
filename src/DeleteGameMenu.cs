/*
 * Treats Escape or a right-click as a request to go back, passing it to the NavigationScreen on
 * the same object when there is one.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteGameMenu : MonoBehaviour
{
	NavigationScreen m_Nav;

	void Start()
	{
		m_Nav = GetComponent<NavigationScreen>();
	}

	void OnEnable()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) || Input.GetMouseButtonDown(1))
		{
			if (m_Nav)
			{
				m_Nav.GoBack();
			}
		}
	}
}
