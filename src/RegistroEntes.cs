/*
 * Registers entity types by name in a fixed table of factory delegates, so callers can build an
 * entity from a string and later map an instance back to its registered name. Each record's VMT
 * holds the runtime type seen when its delegate last ran. CreaEnte fills it one entry at a time
 * and InicializaTablaRegistroEnte fills all of them, so GetTipoEnte finds nothing for a type until
 * one of these has run.
 */
using System;

public class RegistroEntes
{
    public static RegistroEntes.TipoRegistroCEnte GetRegistro_CEnte(string pszNombre)
    {
        // Linear scan in table order, so with duplicate names the first entry wins; an unknown
        // name falls through to null.
        for (uint i = 0U; i < (ulong)((long)RegistroEntes.TablaRegistroCEnte.Length); ++i)
        {
            if (Base.strcmp(RegistroEntes.TablaRegistroCEnte[(int)i].Nombre, pszNombre) == 0)
                return RegistroEntes.TablaRegistroCEnte[(int)i];
        }
        return null;
    }

    /// <summary>
    /// Unknown names give null; otherwise a new instance whose runtime type is stored in the entry
    /// as a side effect.
    /// </summary>
    public static CEnte CreaEnte(string pszNombre)
    {
        CEnte cente = null;
        RegistroEntes.TipoRegistroCEnte centeCenteEnte = RegistroEntes.GetRegistro_CEnte(pszNombre);
        if (centeCenteEnte != null)
        {
            cente = centeCenteEnte.ctorFuncion();
            centeCenteEnte.VMT = cente.GetType();
        }
        return cente;
    }

    /// <summary>
    /// Compares exact runtime types, not assignability; a null argument throws on GetType.
    /// </summary>
    public static string GetTipoEnte(CEnte pObj)
    {
        Type type = pObj.GetType();
        for (uint index = 0U; index < (ulong)((long)RegistroEntes.TablaRegistroCEnte.Length); ++index)
        {
            if (RegistroEntes.TablaRegistroCEnte[(int)index].VMT == type)
                return RegistroEntes.TablaRegistroCEnte[(int)index].Nombre;
        }
        return null;
    }

    public static string GetNombreEnte(uint iNum)
    {
        // Index follows table order: 0 gives "Ente", 1 gives "EntePatrulla", 2 or more gives null.
        if (iNum < RegistroEntes.TablaRegistroCEnte.Length)
            return RegistroEntes.TablaRegistroCEnte[(int)iNum].Nombre;
        return null;
    }

    public static uint GetCantEnte()
    {
        return (uint)RegistroEntes.TablaRegistroCEnte.Length;
    }

    public static void InicializaTablaRegistroEnte()
    {
        for (uint index = 0U; index < (ulong)((long)RegistroEntes.TablaRegistroCEnte.Length); ++index)
        {
            CEnte cente = RegistroEntes.TablaRegistroCEnte[(int)index].ctorFuncion();
            RegistroEntes.TablaRegistroCEnte[(int)index].VMT = cente.GetType();
        }
    }

    /// <summary>
    /// Entry order fixes the indices used by GetNombreEnte.
    /// </summary>
    public static RegistroEntes.TipoRegistroCEnte[] TablaRegistroCEnte = new RegistroEntes.TipoRegistroCEnte[2]
    {
        new RegistroEntes.TipoRegistroCEnte("Ente", new RegistroEntes.TipoRegistroCEnte.ctorFuncionDelegate(RegistroEntes.ConstructorCasteado_CEnte)),
        new RegistroEntes.TipoRegistroCEnte("EntePatrulla", new RegistroEntes.TipoRegistroCEnte.ctorFuncionDelegate(RegistroEntes.ConstructorCasteado_CEntePatrulla))
    };

    private static CEnte Constructor_CEnte()
    {
        return new CEnte();
    }

    private static CEnte ConstructorCasteado_CEnte()
    {
        return new CEnte();
    }

    private static CEntePatrulla Constructor_CEntePatrulla()
    {
        return new CEntePatrulla();
    }

    private static CEnte ConstructorCasteado_CEntePatrulla()
    {
        return new CEntePatrulla();
    }

    public class TipoRegistroCEnte
    {
        public readonly string Nombre;
        public RegistroEntes.TipoRegistroCEnte.ctorFuncionDelegate ctorFuncion;
        public Type VMT;

        public TipoRegistroCEnte(
          string aName,
          RegistroEntes.TipoRegistroCEnte.ctorFuncionDelegate aDelegate)
        {
            this.Nombre = aName;
            this.ctorFuncion = aDelegate;
        }

        public delegate CEnte ctorFuncionDelegate();
    }
}
