/*
 * Holds the state of one inventory UI item: grid size and position, an id, and the linked CBicho
 * and its TInfoObjeto, all filled in by callers through setters. Awake caches the child label and
 * the Image's starting sprite. Start then writes the bicho's count phrase into that label, so
 * SetBicho must run before Start for the label to fill. Each frame, Update hides the clip button
 * while HUD_Inventory reports a move in progress.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using TMPro;

// Attached to the inventory item prefab that is what we create the actual inventory item out of
public class InventoryItemData : MonoBehaviour
{
	public IdGfxEnCuad.Val	m_IdVal;	//Every bicho has an ID that references as spritesheet as well
	private int	m_id;
	private Vector2Int m_gridSize; //This is like size of image but in sections of an image, aka sprites
	private Vector2Int m_gridPos;
	private Sprite m_sprite;
	public Sprite m_altSprite;
	private TextMeshProUGUI m_text;
	private CBicho m_bicho;
	private TInfoObjeto m_info;
	public Button clipButton;
	public bool isStacked { get{ return m_bicho.GetNumberInInventory()>1; } }


	private void Awake()
	{
		if(this.gameObject.GetComponentInChildren<TextMeshProUGUI>()!=null)
		{
			m_text=this.gameObject.GetComponentInChildren<TextMeshProUGUI>();
		}
		// Caching the starting sprite lets getSprite still return it after setAltSprite has
		// swapped the Image sprite.
		m_sprite=this.GetComponent<Image>().sprite;
	}

	public void	SetGridSize( Vector2Int aGridSize )
	{
		m_gridSize = aGridSize;
	}

	public void	SetInfo( TInfoObjeto aInfo )
	{
		 m_info = aInfo;
	}

	public int	GetID()	{	return m_id;	}
	public void	SetID( int id )	{	m_id = id;	}

	public void	SetGridPos( Vector2Int aGridPos )
	{
		m_gridPos = aGridPos;
	}
	public Vector2Int GetGridPos()
	{
		return m_gridPos;
	}
	public TInfoObjeto GetInfo()
	{
		return m_info;
	}
	public void SetBicho( CBicho aBicho )
	{
		m_bicho = aBicho;
	}
	public CBicho GetBicho()
	{
		return m_bicho;
	}
	public Vector2Int	GetGridSize()
	{
		return m_gridSize;
	}
	public Sprite getSprite()
	{
		string result_str="";
		if(m_bicho!=null)
		{
			// Fills result_str with the bicho's grid graphic name. A name containing
			// "Narcotizada", or a TPB_DOCS_COLDITZ bicho, picks m_altSprite instead.
			m_bicho.GetCompor().GetGfxBichoEnCuadricula(ref result_str);
			if(result_str!=null && result_str.Contains("Narcotizada"))
				return m_altSprite;
			else if(m_bicho.GetTipoBicho()==TipoBicho.TPB_DOCS_COLDITZ)
				return m_altSprite;
		}
		if(m_sprite != null)
			return m_sprite;
		return this.GetComponent<Image>().sprite;
	}
	public void setAltSprite()
	{
		if(m_altSprite!=null)
			this.GetComponent<Image>().sprite=m_altSprite;
		else
			Debug.LogError("Attempting to set alt sprite but it hasn't been set on the prefab");
	}
	public Vector2 getSize()
	{
		RectTransform theRect=this.GetComponent<RectTransform>();
		Vector2 theResult=new Vector2(theRect.rect.width,theRect.rect.height);
		return theResult;
	}
	public Vector2 getPos()
	{
		// rect.x and rect.y are the rect's lower-left corner relative to its pivot, not the item's
		// placement in its parent.
		RectTransform theRect=this.GetComponent<RectTransform>();
		Vector2 theResult=new Vector2(theRect.rect.x,theRect.rect.y);
		return theResult;
	}

	// Use this for initialization
	void Start()
	{
		if(m_bicho != null && m_bicho.EsPintableEnInventario() && m_text!=null)
		{
			string textstr=null;
			m_bicho.GetFraseNumeritoEnCuad( ref textstr,128 );
			if(textstr!=null)
			{
				m_text.gameObject.SetActive(true);
				// A phrase such as "0/3" becomes "<color=red>0</color>/3". The closing tag is
				// inserted first so index 1 is not shifted by the opening tag.
				if(textstr[0]=='0')
				{
					textstr=textstr.Insert(1,"</color>");
					textstr=textstr.Insert(0,"<color=red>");
				}
				this.gameObject.GetComponentInChildren<TextMeshProUGUI>().text=textstr;
			}
			else
			{
				m_text.gameObject.SetActive(true);
				m_text.text=textstr;
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		// SetActive is called only when the button's state differs, so most frames change nothing.
		if( HUD_Inventory.Instance().GetMoveFromPanel() != null )
		{
			if( clipButton != null && clipButton.gameObject.activeInHierarchy == true )
			{
				clipButton.gameObject.SetActive(false);
			}
		}
		else
		{
			if( clipButton != null && clipButton.gameObject.activeInHierarchy == false )
			{
				clipButton.gameObject.SetActive(true);
			}
		}
	}

}
