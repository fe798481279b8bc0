/*
 * Loads a 2D sprite sequence from a keyed data block. Init reads the name and loop flag, then
 * builds one CFrameSprite for each indexed entry under FRAMES and fills it with bitmaps looked up
 * by name in the resource library. A bitmap that cannot be found stops loading, discards every
 * frame and leaves the sequence not ok. The m_bok flag guards End, and the accessors read the
 * frame table that Init fills. Serialise stores only the status and loop flags, not the frames or
 * name.
 */
using System;
using TPoderUInt32	= System.UInt32;
using TPoderInt32	= System.Int32;

/////////////////////////////////////////////////////////////////////
//
//	Secuencia (animacion) en 2D
//
/////////////////////////////////////////////////////////////////////
public class CSeq2d
{

	public 			CSeq2d () {BorraVars ();}

	public int Init (CMsb _pdata, CGraphicsResourceLibrary _plib)
	{
		End ();
		// With null data or no FRAMES key, m_bok stays false after End and Init returns 1.
		if (_pdata != null)
		{
			m_szname = _pdata.FindKeyedStr ("NOMBRE", "");
			m_bloop = _pdata.FindKeyedBool ("LOOP", true);

			CMsb pframes = _pdata.FindKey ("FRAMES");
			if (pframes != null)
			{
				m_unumframes = (uint) pframes.GetNumIndexed ();
				m_apframes = Arrays.NewArray<CFrameSprite> (m_unumframes);
				m_bok = true;

				for (uint i = 0; m_bok && i < m_unumframes; i++)
				{
					CFrameSprite pframe = m_apframes[i];
					CMsb pdatosframe = pframes.GetByIndex ((int) i);
					uint unumbitmaps = (uint) pdatosframe.GetNumIndexed ();
					pframe.Init (unumbitmaps);

					for (uint j = 0; m_bok && j < unumbitmaps; j++)
					{
						CBitmap pbitmap = _plib.GetBitmapByName (pdatosframe.GetByIndex ((int) j).GetStr ());
						if (pbitmap != null)
							pframe.SetBitmap (j, pbitmap);
						else
							m_bok = false;
					}
				}

				// A partial load is not kept: three frames where frame 2 misses a bitmap leave
				// zero frames.
				if (!m_bok)
				{
					m_apframes = null;
					m_unumframes = 0;
				}
			}
		}
		return (m_bok ? 0 : 1);
	}

	public void		End			()
	{
		if (m_bok)
		{
			m_apframes = null;
			m_unumframes = 0;
			m_bok = false;
		}
	}

	public bool		IsOk		()	{return (m_bok);}

	public void		BorraVars	()
	{
		m_bok = false;
		m_bloop = true;
		m_unumframes = 0;
		m_apframes = null;
		m_szname = null;
	}

	public bool		IsLoop	()	{return (m_bloop);}
	public string		GetNombre	()	{return (m_szname);}
	public uint		GetNumFrames()	{return (m_unumframes);}

	public CFrameSprite GetFrameByIdx (uint _idx)
	{
		CFrameSprite pframe = null;
		// An index at or past the frame count returns null instead of reading the array.
		if (_idx < m_unumframes)
			pframe = m_apframes[_idx];
		return (pframe);
	}

	public void		ResetBitmaps ()
	{
		for (uint i = 0; i < m_unumframes; i++)
			m_apframes[i].ResetBitmaps ();
	}

	public int			Serialise (ISavRW _pRW)
	{
		m_bok = _pRW.savType (m_bok);
		m_bloop = _pRW.savType (m_bloop);
		return (0);
	}


private bool			m_bok;					// Flag de estado
private	string			m_szname = new string(new char[32]);	// Nombre de la secuencia (manejado externamente por CAnim2d)
private	bool			m_bloop;				// = true si debe bucle la secuencia
private	uint			m_unumframes;			// Num de frames de la secuencia
private	CFrameSprite[]	m_apframes;				// Puntero a buffer de punteros a frames


};	// Fin clase CSeq2d
