/*
 * Reads a CMsb list of pairs of creature tokens and links each pair both ways. For every entry
 * whose two tokens both resolve in the world, each creature receives a message carrying the other
 * creature.
 */
using UnityEngine;


public class CTransfersHermanos
{
	private bool		m_bOk;		//El objeto se ha creado correctamente

	public CTransfersHermanos()
	{
		m_bOk=false;//El objeto todavía no se ha creado correctamente
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	/// <summary>
	/// Init reports success and returns 0 even when the data is null or has no entries; in that
	/// case the loop is skipped and no message is sent.
	/// </summary>
	public int Init( CMsb _pData )
	{
		m_bOk = false;

        if( _pData!= null && _pData.GetNumIndexed() != 0 )
        {
            int					NumTransfer=_pData.GetNumIndexed();
            for( int i = 0; i<NumTransfer; i++ )
            {
                CMsb	pTransferActual= _pData.GetByIndex( i );

                // Only the first two children of each entry are read, and any further children are
                // ignored.
                string	NombreBicho1=pTransferActual.GetByIndex(0).GetStr();
                string	NombreBicho2=pTransferActual.GetByIndex(1).GetStr();

                CBicho Bicho1=Globals.g_pMundo.GetBichoPorToken( NombreBicho1, true );
                CBicho Bicho2=Globals.g_pMundo.GetBichoPorToken( NombreBicho2, true );
                // The pair is skipped unless both tokens resolve, so one creature is never linked
                // without the other.
                if( Bicho1 != null && Bicho2 != null)
                {
                    Bicho1.RecibeMensaje( 77/*MSG_ASSIGN_BI_HERMANO*/, Bicho2 );
                    Bicho2.RecibeMensaje( 77/*MSG_ASSIGN_BI_HERMANO*/, Bicho1 );
                }
            }
            m_bOk = true;
        }

		m_bOk = true;

		return 0;
	}

	public void End()
	{
		if( m_bOk )
		{
			m_bOk=false;
		}
	}
}
