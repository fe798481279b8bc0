/*
 * Script command that, when run, starts a named animation sequence on one interlude character and
 * sets whether it loops. Init resolves the character and reads the sequence settings once, so Run
 * only applies them and returns true.
 */
using System;

public class CSC_LaunchAnim : CScriptCommand
{
    public CSC_LaunchAnim()
    {
        BorraVars();
    }

    // CScriptCommand implementation
    public override int Init( CInterludio _pinterludio, CMsb _pdata )
    {
        End();

        // A base result of 1 is failure; otherwise init_all decides m_bok.
        if ( base.Init( _pinterludio, _pdata ) != 1 )
        {
            m_bok = init_all( _pdata );
        }
        if( m_bok != true )
            return 1;

        return 0;
    }

    public override void End()
    {
        if( IsOk() == true )
        {
            LiberaVars();
            BorraVars();

            base.End();
        }
    }

    public void BorraVars()
    {
        m_bloop			        = false;
        m_pcharacter	        = null;
        m_szsequence	        = null;
    }
    public void LiberaVars()
    {
        
    }

    // CScriptCommand overrides
    public override bool Run()
    {
        // Depends on a successful Init, since init_all reports success only after finding the
        // character.
        m_pcharacter.panim.SetSecuencia( m_szsequence, -1.0f, 1 );
        m_pcharacter.bloopseq = m_bloop;

        return true;
    }

    bool m_bloop;
    CInterludio.TCharacter m_pcharacter;
    String m_szsequence = "";

    /// <summary>
    /// Needs both a PERSONAJE token that the interlude resolves to a character and a SECUENCIA key;
    /// LOOP is optional and defaults to false.
    /// </summary>
    private bool init_all( CMsb _pdata )
    {
        bool bok = false;

        CMsb pmsbtmp = _pdata.FindKey("PERSONAJE");
        if ( pmsbtmp != null )
        {
            m_pcharacter = m_pinterludio.GetCharacterByToken( pmsbtmp.GetStr() );
        }

        if ( m_pcharacter != null )
        {
            pmsbtmp = _pdata.FindKey("SECUENCIA");
            if ( pmsbtmp != null )
            {
                m_szsequence = pmsbtmp.GetStr();
                m_bloop = _pdata.FindKeyedBool("LOOP",false);
                bok = true;
            }
        }

        return bok;
    }
}
