/*
 * Represents one inventory grid cell. It forwards pointer hover, exit and press to the
 * InventoryGridParent on its parent transform along with its stored grid reference, and recolors
 * its Image when the panel asks. When ConsoleInteractionHandler exists, it adds a Button and a
 * Select trigger once, so controller selection moves the console cursor onto the tile and
 * highlights it. Button clicks then go through the grid parent's delayed click.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InventoryTile : MonoBehaviour, IPointerDownHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
	/// <summary>
	/// Cached in Start; the color setters do nothing before then or when the tile has no Image.
	/// </summary>
	private Image m_highliteImage;
	private Vector2Int m_gridRef;
	private Button consoleButtonHack;
	private UnityEngine.EventSystems.EventTrigger eventTrigger;

	private void Start()
	{
		this.m_highliteImage = base.gameObject.GetComponent<Image>();
	}

	public Button GetConsoleHackButton()
	{
		return consoleButtonHack;
	}
	
	private void OnEnable()
	{
		if (ConsoleInteractionHandler.Instance != null)
		{
			if (consoleButtonHack == null)
			{
				// Added only once; later enables reuse the same button.
				consoleButtonHack = base.gameObject.AddComponent<Button>();
				consoleButtonHack.onClick.AddListener(delegate
				{
					transform.parent.GetComponent<InventoryGridParent>().ClickThis(this);
				});
				
				//Set this HACK up so that selecting a tile on console highlights it
				eventTrigger = base.gameObject.AddComponent<EventTrigger>();
				// On selection, shows the console cursor if it is hidden, moves it onto this tile
				// and highlights the cell the same way a pointer hover does.
				System.Action<BaseEventData> action = delegate(BaseEventData data)
				{
					if (!HUD_Inventory.Instance().m_consoleCursorObject.gameObject.activeInHierarchy)
					{
						HUD_Inventory.Instance().m_consoleCursorObject.gameObject.SetActive(true);	
					}
					HUD_Inventory.Instance().m_consoleCursorObject.transform.SetParent(transform.parent);
					HUD_Inventory.Instance().m_consoleCursorObject.transform.position = transform.position;
					base.transform.parent.GetComponent<InventoryGridParent>().OnHighlightGrid(m_gridRef);
				};
				
				EventTrigger.Entry entry = new EventTrigger.Entry();
				entry.eventID = EventTriggerType.Select;
				entry.callback.AddListener(delegate(BaseEventData data)
				{
					action.Invoke(data);
				});
				eventTrigger.triggers.Add(entry);

				if (m_gridRef.x == 0 && m_gridRef.y == 0)
				{
					consoleButtonHack.Select();
				}
			}

			// Runs on every enable, so the top-left tile takes the selection again when the panel
			// reopens.
			if (m_gridRef.x == 0 && m_gridRef.y == 0)
			{
				consoleButtonHack.Select();
			}
		}
	}

	public void OnPointerEnter(PointerEventData eventData)
	{
		base.transform.parent.GetComponent<InventoryGridParent>().OnHighlightGrid(this.m_gridRef);
	}

	public void OnPointerExit(PointerEventData eventData)
	{
		base.transform.parent.GetComponent<InventoryGridParent>().OnUnHighlightGrid(this.m_gridRef);
	}

	public void SetTileOn()
	{
		if (this.m_highliteImage)
		{
			this.m_highliteImage.color = HUD_Inventory.Instance().getHilightColor();
		}
	}

	public void SetTileLocked()
	{
		if (this.m_highliteImage)
		{
			this.m_highliteImage.color = HUD_Inventory.Instance().getLockColor();
		}
	}

	public void SetTileOff()
	{
		if (this.m_highliteImage)
		{
			this.m_highliteImage.color = Color.clear;
		}
	}

	public void SetTileRed()
	{
		if (this.m_highliteImage)
		{
			this.m_highliteImage.color = new Color(255f, 0f, 0f, 0.25f);
		}
	}

	/// <summary>
	/// Any pointer button press counts as a grid left click here.
	/// </summary>
	public void OnPointerDown(PointerEventData eventData)
	{
		base.transform.parent.GetComponent<InventoryGridParent>().OnLeftClickGrid(this.m_gridRef);
	}

	public void setGridRef(Vector2Int aGridRef)
	{
		this.m_gridRef = aGridRef;
	}

	public Vector2Int GetGridRef()
	{
		return this.m_gridRef;
	}
}
