/*
 * Tracks which CBicho the player's view should be drawn to. It keeps three pieces of state: a list
 * of registered views, an optional permanent target with a priority, and a flag that hides every
 * view. GetBichoInteresante combines them, and a permanent target wins over the list's first
 * entry. NoVerNinguno hides both until RegisterView or VerPermanentementeIncondicionalmente lifts
 * the flag. Init resets the flags but keeps the registered list, and Serialise writes and reads
 * this state in one fixed order.
 */
using UnityEngine;
using static UnityEngine.Debug;

public class CGestorInfoUtilPlayer : ISavRWSerialise {
        public enum TPrioridad {
        MINIMA
        ,NORMAL
        ,ALTA
    }


    public                          CGestorInfoUtilPlayer()
    {
        m_bOk = false;
    }

    /// <summary>
    /// End followed by BorraVars gives fresh flags. Nothing ever sets iNumErr, so the object is
    /// marked ok and 0 is returned.
    /// </summary>
    public                  int     Init ()
    {
        int                                             iNumErr = 0;

        End ();
        BorraVars ();

        if ( iNumErr == 0 )                             m_bOk = true;                           // Ok inicializado
        else                                            LiberaVars ();
        if ( !IsOk () )                                 return (1);

        return (0);
    }

    public                    void      End     ()
    {
        if ( m_bOk )
        {
            LiberaVars ();
            m_bOk = false;
        }
    }

    public                  bool    IsOk ()
    {
        return ( m_bOk );
    }


    /// <summary>
    /// While views are hidden, the first registration lifts the flag and goes to the front of the
    /// list. That makes it the entry GetBichoInteresante falls back to. Otherwise the entry goes in
    /// through Inserta.
    /// </summary>
    public                    void      RegisterView ( CBicho pBicho )
    {
        if ( m_bVistasProhibidas )
        {
            m_bVistasProhibidas = false;
            m_Lista.InsPrimero ( pBicho );
        }
        else                                            m_Lista.Inserta ( pBicho );
    }
    /// <summary>
    /// Removes only the first entry equal to pBicho and then stops. A CBicho registered twice keeps
    /// its other entry, and one not in the list leaves the list unchanged.
    /// </summary>
    public                    void      UnRegisterView ( CBicho pBicho, bool bPetarSiNoRegistrado = true )
    {
        bool            bEncontrado = false;
        uint            uPos = 0;

        m_CBicho_Iter.Set ( m_Lista, true );
        while ( !m_CBicho_Iter.IsAtEnd && !bEncontrado )
        {
            if ( (CBicho)m_CBicho_Iter == pBicho )
            {
                m_CBicho_Iter.BorraAct ();
                bEncontrado = true;
            }
            else                                        m_CBicho_Iter++;
            uPos++;
        }

        m_CBicho_Iter.End ();
    }
    /// <summary>
    /// Replaces the permanent target only if none is set or the new priority is strictly higher.
    /// With NORMAL already set, another NORMAL or a MINIMA is ignored, while ALTA replaces it.
    /// </summary>
    public                    void      VerPermanentemente ( CBicho pBicho, TPrioridad Prioridad = TPrioridad.NORMAL )                                                                  
    {
        if ( !m_bVerAUnoPermanentemente || Prioridad > m_PrioridadVerPermanentemente )
        {
            VerPermanentementeIncondicionalmente ( pBicho, Prioridad);
        }
    }
    /// <summary>
    /// Overwrites the target with no check and also lifts any hiding from NoVerNinguno. Only
    /// BorraVars clears the permanent target again.
    /// </summary>
    public                    void      VerPermanentementeIncondicionalmente ( CBicho pBicho, TPrioridad Prioridad = TPrioridad.NORMAL )                                                                  
    {
        m_bVistasProhibidas = false;
        m_bVerAUnoPermanentemente = true;
        m_pBichoAVerPermanentemente = pBicho;
        m_PrioridadVerPermanentemente = Prioridad;
    }

    public                    void      NoVerNinguno ()
    {
        m_bVistasProhibidas = true;
    }

    /// <summary>
    /// Returns null while views are hidden. Otherwise a permanent target is returned even when the
    /// fallback flag is off. Without one, the list's first entry is returned only when that flag is
    /// on and the list is non-empty.
    /// </summary>
    public                  CBicho  GetBichoInteresante ()
    {
        CBicho          pBicho = null;

        if ( !m_bVistasProhibidas )
        {
            if ( m_bVerAUnoPermanentemente )            pBicho = m_pBichoAVerPermanentemente;

            // Si tenemos permitido activar el chivato desde aqui y no se ve a uno permanentemente, comunicamos la primera vista.
            if ( m_bPermiteActivarChivatoPorVistaInteresante && !m_bVerAUnoPermanentemente && m_Lista.Cuenta () > 0 )  pBicho = m_Lista.GetPrimero ();
        }
        return ( pBicho );
    }
    public                    void      SetPermiteActivarChivatoPorVistaInteresante ( bool bPermite )               { m_bPermiteActivarChivatoPorVistaInteresante = bPermite; }

    #region ISavRW
        /// <summary>
        /// Reading and writing use the same calls in the same order, so reordering fields changes
        /// the saved layout. The priority is stored as a byte and cast back to the enum. The
        /// iterator is not saved.
        /// </summary>
        public                  int     Serialise ( ISavRW _pRW )
        {
            _pRW.SavSerialisePtrList    ( m_Lista );
            m_bOk                       = _pRW.savType                  ( m_bOk );
            m_bVerAUnoPermanentemente   = _pRW.savType                  ( m_bVerAUnoPermanentemente );
            m_bPermiteActivarChivatoPorVistaInteresante = _pRW.savType  ( m_bPermiteActivarChivatoPorVistaInteresante );
            m_PrioridadVerPermanentemente = (TPrioridad)_pRW.savType    ( (byte)m_PrioridadVerPermanentemente );
            m_bVistasProhibidas         = _pRW.savType                  ( m_bVistasProhibidas );
            m_pBichoAVerPermanentemente = _pRW.savPtr                   ( m_pBichoAVerPermanentemente );

            return (0);
        }
    #endregion ISavRW

    #region Privado

    /// <summary>
    /// Clears the permanent target at MINIMA priority, lifts the hiding flag and allows the list
    /// fallback. m_Lista is left untouched.
    /// </summary>
    private                    void      BorraVars      ()
    {
        m_bVerAUnoPermanentemente = false;
        m_bVistasProhibidas = false;
        m_pBichoAVerPermanentemente = null;
        m_bPermiteActivarChivatoPorVistaInteresante = true;
        m_PrioridadVerPermanentemente = TPrioridad.MINIMA;
    }
    private                    void      LiberaVars      ()
    {
    }

    #endregion Privado

    #region vars

    private                 bool                            m_bOk;
    private                 bool                            m_bVerAUnoPermanentemente;
    private                 bool                            m_bPermiteActivarChivatoPorVistaInteresante;
    private                 TPrioridad                      m_PrioridadVerPermanentemente;
    private                 bool                            m_bVistasProhibidas;
    private                 CLinkedListPtr<CBicho>          m_Lista = new CLinkedListPtr<CBicho> ();
    private                 CLinkedListPtrIterator<CBicho>  m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
    private                 CBicho                          m_pBichoAVerPermanentemente;

    #endregion vars
}
