/*
 * Describes how each kind of mover can travel: its maximum climb and drop, a radius, capability
 * flags and a text token. s_paMovilidades holds one entry per movement type, and
 * GetDescriptorMovilidad uses the TTipoMovilidad value directly as the array index, so the table
 * order must follow that enum. The three Es methods each test one bit of the stored flags.
 */
using UnityEngine;

public class TDescriptorMovilidad
{
    public float        fMaxSaltoSubida;
    public float        fMaxSaltoBajada;
    public float        fRadio;
    public uint         uFlags;
    public string       pToken;


    public TDescriptorMovilidad(float aSub, float aBaj, float aRad, TFlagsMovilidades aFlag, string aTok)
    {
        fMaxSaltoSubida = aSub;
        fMaxSaltoBajada = aBaj;
        fRadio = aRad;
        // The flags are stored as raw bits, so a combined value such as the one built with | in
        // the table keeps all of its bits.
        uFlags = (uint)aFlag;
        pToken = aTok;
    }

    public bool EsMovilidadDeInmersion()
    {
        // The three predicates test bits 1, 2 and 4 respectively, so a uFlags of 3 answers true to
        // the first two and false to the third.
        return ((uFlags & 1) != 0);
    }

    public bool EsMovilidadDePasarPorDebajoDePuertas()
    {
        return ((uFlags & 2) != 0);
    }

    public bool EsMovilidadEspecialTest()
    {
        return ((uFlags & 4) != 0);
    }


    public static TDescriptorMovilidad GetDescriptorMovilidad(TTipoMovilidad TipoMovilidad)
    {
        TDescriptorMovilidad pDescriptor = null;
        // Both bounds must hold. With the 13-entry table, index 12 returns the last entry, while
        // 13 passes the first check but fails the Length check and yields null, as any negative
        // value also does.
        if ((int)TipoMovilidad >= 0 && (int)TipoMovilidad <= 13 && (int)TipoMovilidad < s_paMovilidades.Length)
        {
            pDescriptor = s_paMovilidades[(int)TipoMovilidad];
        }
        return pDescriptor;
    }

    /// <summary>
    /// Position in this array is the movement type number, so inserting or reordering entries
    /// changes which descriptor each type receives.
    /// </summary>
    public static TDescriptorMovilidad[] s_paMovilidades = new TDescriptorMovilidad[]                            
    {    
        //          SUBIDA      BAJADA      RADIO       FLAGS                           TOKEN
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALIADO                    "),
        new TDescriptorMovilidad(   10000,  10000,      12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALIADO_BUCEANDO           "),
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALIADO_NADANDO            "),
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALIADO_AGACHADO           "),
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_INMERSION,               "TMOV_ALIADO_ANFIBIO            "),

        new TDescriptorMovilidad(   0,      0,          12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_CADAVER                   "),

        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_INMERSION |
                                                                 TFlagsMovilidades.FLG_MOV_PASA_POR_DEBAJO_DE_PUERTAS,   "TMOV_RATA                      "),

        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALEMAN                    "),
        new TDescriptorMovilidad(   10000,  10000,      12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALEMAN_BUCEANDO           "),
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_NINGUNO,                 "TMOV_ALEMAN_NADANDO            "),
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_INMERSION,               "TMOV_ALEMAN_ANFIBIO            "),

        new TDescriptorMovilidad(   10000,  10000,      50,      TFlagsMovilidades.FLG_MOV_INMERSION,               "TMOV_TIBURON                   "),
        
        new TDescriptorMovilidad(   10,     10,         12,      TFlagsMovilidades.FLG_MOV_ESPECIAL_TEST,           "TMOV_ALIADO_SIGUIENTE_OBJETIVO ")

    };
};
