/// <summary>
/// Caches graphics resource libraries by path under DATA\ANIMS\GRL\, loading each on first request
/// and searching all loaded ones for a bitmap by name. Each cache entry pairs a path with its
/// library; only the path is written to saves, and after reading every library is loaded again from
/// its path. One shared iterator walks the list in every method, each walk starting with Set and
/// ending with End. The same file defines saveable seat records: TSec pairs a flag with a sequence
/// number, TAsientoHabitaculo holds one seat's entry and exit sequences, poses and occupancy, and
/// TPasajero tracks a passenger entering it.
/// </summary>
public class CGRLFactory
{
    private bool m_bok;
    /// <summary>
    /// Shared by every list walk in this class; a walk started during another would reposition it,
    /// and none of these methods calls another while iterating.
    /// </summary>
    private CLinkedListIterator<TGrlItem> m_TGrlItem_Iter = new CLinkedListIterator<TGrlItem>();
    // member data
    private CLinkedList<TGrlItem> m_libs = new CLinkedList<TGrlItem>();

    public CGRLFactory()
    {
        this.BorraVars();
    }

    /// <summary>
    /// End runs first, so when already initialised the library references are dropped (the entries
    /// stay in the list) before the ready flag is set again and 0 is returned.
    /// </summary>
    public int Init()
    {
        this.End();

        this.m_bok = true;

        if (!this.m_bok)
            return 1;
        return 0;
    }

    /// <summary>
    /// Only acts when initialised: clears library references, then the ready flag.
    /// </summary>
    public void End()
    {
        if (m_bok)
        {
            this.LiberaVars();
            this.BorraVars();
        }
    }

    public bool IsOk()
    {
        return (this.m_bok);
    }

    public void BorraVars()
    {
        this.m_bok = false;
    }

    /// <summary>
    /// Drops each entry's library reference but keeps the entries and paths, so find_lib will no
    /// longer return them and GetLib loads those paths again as new entries.
    /// </summary>
    public void LiberaVars()
    {
        this.m_TGrlItem_Iter.Set(m_libs, true);
        while (!this.m_TGrlItem_Iter.IsAtEnd)
        {
            ((TGrlItem)this.m_TGrlItem_Iter).plib = null;
            this.m_TGrlItem_Iter++;
        }

        this.m_TGrlItem_Iter.End();
    }

    /// <summary>
    /// The name is appended to the fixed folder with backslashes, e.g. hero.grl gives
    /// DATA\ANIMS\GRL\hero.grl. A cached library is returned, else it is loaded and cached; if
    /// loading fails null is returned and nothing is added.
    /// </summary>
    public CGraphicsResourceLibrary GetLib(string _pszlibfilename)
    {
        string szlibpath = "DATA\\ANIMS\\GRL\\";
        szlibpath += _pszlibfilename;
        CGraphicsResourceLibrary plib = this.find_lib(szlibpath);
        if (plib == null)
            plib = this.add_lib(szlibpath);
        return plib;
    }

    /// <summary>
    /// Libraries are searched in load order and the first match wins; entries whose library is null
    /// are skipped, and null is returned when no library has the bitmap.
    /// </summary>
    public CBitmap GetBitmapByName(string _pszbitmapname)
    {
        CBitmap pBitmap = null;
        this.m_TGrlItem_Iter.Set(this.m_libs, true);
        while (pBitmap == null && !this.m_TGrlItem_Iter.IsAtEnd)
        {
            CGraphicsResourceLibrary plib = ((TGrlItem)this.m_TGrlItem_Iter).plib;
            if (plib != null)
                pBitmap = plib.GetBitmapByName(_pszbitmapname);
            this.m_TGrlItem_Iter++;
        }

        this.m_TGrlItem_Iter.End();
        return pBitmap;
    }

    public void UnloadLib(string _pszlibfilename)
    {
        // An empty name does nothing; otherwise every entry with the matching full path is
        // removed, not just the first.
        if (_pszlibfilename.Length > 0)
        {
            string szlibpath = "DATA\\ANIMS\\GRL\\";
            szlibpath += _pszlibfilename;

            this.m_TGrlItem_Iter.Set(this.m_libs, true);
            while (!this.m_TGrlItem_Iter.IsAtEnd)
            {
                TGrlItem item = (TGrlItem)this.m_TGrlItem_Iter;
                if (Base.strcmp(szlibpath, item.szpath) == 0)
                {
                    item.plib = null;
                    item = null;
                    // Only kept entries are stepped past; after a removal the loop tests the
                    // iterator's current position again.
                    this.m_TGrlItem_Iter.BorraAct();
                }
                else
                    this.m_TGrlItem_Iter++;
            }

            this.m_TGrlItem_Iter.End();
        }
    }

    /// <summary>
    /// Exact string match through Base.strcmp; returns the library of the first matching entry
    /// whose library is non-null, or null.
    /// </summary>
    private CGraphicsResourceLibrary find_lib(string _pszlibpath)
    {
        CGraphicsResourceLibrary plib = null;

        this.m_TGrlItem_Iter.Set(this.m_libs, true);
        while (plib == null && !this.m_TGrlItem_Iter.IsAtEnd)
        {
            TGrlItem item = (TGrlItem)this.m_TGrlItem_Iter;

            if (Base.strcmp(_pszlibpath, item.szpath) == 0)
                plib = item.plib;
            this.m_TGrlItem_Iter++;
        }

        this.m_TGrlItem_Iter.End();
        return plib;
    }

    /// <summary>
    /// Failed loads are not cached, so a later GetLib for the same path tries the load again.
    /// </summary>
    private CGraphicsResourceLibrary add_lib(string _pszpath)
    {
        CGraphicsResourceLibrary plib = load_lib(_pszpath);
        if (plib != null)
        {
            TGrlItem item = new TGrlItem();

            item.szpath = _pszpath;
            item.plib = plib;

            this.m_libs.InsUltimo(item);
        }

        return plib;
    }

    /// <summary>
    /// Any non-zero result from Init counts as failure and yields null.
    /// </summary>
    private CGraphicsResourceLibrary load_lib(string _pszpath)
    {
        CGraphicsResourceLibrary plib = new CGraphicsResourceLibrary();
        if (plib.Init(_pszpath) != 0)
            plib = null;
        return plib;
    }

    /// <summary>
    /// Runs after reading a save: each entry gets a freshly loaded library from its stored path, or
    /// null when that load fails, which leaves the entry in place.
    /// </summary>
    private void reload_libs()
    {
        this.m_TGrlItem_Iter.Set(this.m_libs, true);
        while (!this.m_TGrlItem_Iter.IsAtEnd)
        {
            TGrlItem item = (TGrlItem)this.m_TGrlItem_Iter;
            item.plib = this.load_lib(item.szpath);
            this.m_TGrlItem_Iter++;
        }

        this.m_TGrlItem_Iter.End();
    }

    /// <summary>
    /// Field order is the save format and must match between writing and reading: the ready flag
    /// first, then the list of paths; libraries themselves are never written.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        this.m_bok = _pRW.savType(this.m_bok);
        _pRW.SavSerialiseList<TGrlItem>(this.m_libs);
        if (_pRW.IsReading())
            this.reload_libs();
        return 0;
    }

    /// <summary>
    /// Cache entry; its Serialise stores only the path, and plib is rebuilt by reload_libs.
    /// </summary>
    private class TGrlItem : ISavRWSerialise
    {
        public string szpath;
        public CGraphicsResourceLibrary plib;

        public TGrlItem()
        {
            this.plib = null;
            this.szpath = "";
        }

        public int Serialise(ISavRW _pRW)
        {
            szpath = _pRW.savStandardSerialise(szpath);
            return 0;
        }
    }
}

/// <summary>
/// A flag and a sequence number saved in that order; the constructor clears the flag and the number
/// stays 0 until set.
/// </summary>
public class TSec : ISavRWSerialise
{
    public const uint SEC_HNA_APUNALAR_D = 344u;
    public const uint SEC_HNA_DEGOLLAR = 345u;
    public const uint SEC_HNA_APUNALAR = 346u;
    public const uint SEC_HNA_APUNALAR_D_A = 347u;
    public const uint SEC_HNA_APUNALAR_A = 348u;
    public bool bSec;
    public uint uNumSec;

    public int Serialise(ISavRW _pRW)
    {
        bSec = _pRW.savType(bSec);

        uNumSec = _pRW.savType(uNumSec);
        return 0;
    }

    public TSec()
    {
        bSec = false;
    }
};

/* TAsientoHabitaculo */
public class TAsientoHabitaculo : ISavRWSerialise
{
    /// <summary>
    /// Length of both arraySecEntrar and arraySecSalir.
    /// </summary>
    public const int NUM_MAX_ESTADOS_FISICOS = 100;

    public TSec[] arraySecEntrar
        = Arrays.NewArray<TSec>(NUM_MAX_ESTADOS_FISICOS);	// Lo usa el pasajero para entrar en este asiento


    // Posicion del asiento dentro del habitaculo
    public uint uNumSecDentro;
    public uint uNumSecDentroEnAgua;
    public TVector3 vec3PosDentro;
    public TAngulo angAnguloEnHabitaculo;
    public TVector3 v3ZonaSelDesplazada;


    public TSec[] arraySecSalir
        = Arrays.NewArray<TSec>(NUM_MAX_ESTADOS_FISICOS);	// Lo usa el pasajero para salir de este asiento
    public bool bHayRepresentacionFuera;
    public TVector3 vec3PosFuera;       // Posicion del asiento fuera del habitaculo
    public TAngulo angAnguloFuera;
    public bool bEstaFuera;

    public uint uIndiceAsiento;
    public bool bPintable;
    public bool bAsientoConductor;

    public bool bUsado;				// Ocupado por un pasajero
    public bool bUsadoPorConductor;		// Ocupado por el conductor
    public uint uNumPeticiones;

    public TPasajero pPasajero;

    /// <summary>
    /// The order of fields here is the save format, so reading and writing must visit them
    /// identically; pPasajero is not saved and keeps its current value on reading.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
		this.arraySecEntrar = _pRW.savSerialiseArray<TSec>(this.arraySecEntrar);

        this.uNumSecDentro = _pRW.savType(this.uNumSecDentro);
        this.uNumSecDentroEnAgua = _pRW.savType(this.uNumSecDentroEnAgua);
        this.vec3PosDentro = _pRW.savType(this.vec3PosDentro);
        this.angAnguloEnHabitaculo = _pRW.savType(this.angAnguloEnHabitaculo);
        this.v3ZonaSelDesplazada = _pRW.savType(this.v3ZonaSelDesplazada);
		
		this.arraySecSalir = _pRW.savSerialiseArray<TSec>(this.arraySecSalir);
		
        this.bHayRepresentacionFuera = _pRW.savType(this.bHayRepresentacionFuera);
        this.vec3PosFuera = _pRW.savType(this.vec3PosFuera);
        this.angAnguloFuera = _pRW.savType(this.angAnguloFuera);
        this.bEstaFuera = _pRW.savType(this.bEstaFuera);
        this.uIndiceAsiento = _pRW.savType(this.uIndiceAsiento);
        this.bPintable = _pRW.savType(this.bPintable);
        this.bAsientoConductor = _pRW.savType(this.bAsientoConductor);
        this.bUsado = _pRW.savType(this.bUsado);
        this.bUsadoPorConductor = _pRW.savType(this.bUsadoPorConductor);
        this.uNumPeticiones = _pRW.savType(this.uNumPeticiones);

        return 0;
    }

    public TAsientoHabitaculo()
    {
        this.BorraVars();
    }

    // Reset pasas conductor y pasajeros
    public void Reset()
    {
        // Only occupancy is cleared; positions, angles and sequence arrays stay, unlike BorraVars.
        this.bUsado = this.bUsadoPorConductor = false;
        this.bEstaFuera = false;
        this.pPasajero = null;
        this.uNumPeticiones = 0;
    }

    public void BorraVars()
    {
        // Both sequence numbers start at uint.MaxValue rather than 0; the entry and exit sequence
        // arrays are not touched here.
        this.uNumSecDentro = uint.MaxValue;
        this.uNumSecDentroEnAgua = uint.MaxValue;
        this.vec3PosDentro = TVector3.Zero;
        this.angAnguloEnHabitaculo.SetZero();
        this.v3ZonaSelDesplazada = TVector3.Zero;

        this.bHayRepresentacionFuera = false;
        this.vec3PosFuera = TVector3.Zero;
        this.angAnguloFuera.SetZero();
        this.bEstaFuera = false;

        this.uIndiceAsiento = 0;
        this.bPintable = false;
        this.bAsientoConductor = false;

        this.bUsado = false;
        this.bUsadoPorConductor = false;
        this.uNumPeticiones = 0;

        this.pPasajero = null;
    }
}
/* TAsientoHabitaculo */

/* TPasajero */
public class TPasajero : ISavRWSerialise
{
    public bool bTieneAsiento;
    public bool bEntrando;
    public uint nIndice;
    /// <summary>
    /// Not written by Serialise, so after loading it holds whatever the object held before, null
    /// for a new one.
    /// </summary>
    public TAsientoHabitaculo pAsiento;
    public bool bEntraPorElSitioCorrecto;
    public CBicho pBicho;

    public TDescriptorPosicion DescPosEntrada = new TDescriptorPosicion();
    public TAngulo aAnguloEntrada;

    public TDescriptorPosicion DescPosEntradaHabitaculo = new TDescriptorPosicion();
    public TAngulo aAnguloEntradaHabitaculo;

    public int Serialise(ISavRW _pRW)
    {
        bTieneAsiento = _pRW.savType(bTieneAsiento);
        bEntrando = _pRW.savType(bEntrando);
        nIndice = _pRW.savType(nIndice);
        bEntraPorElSitioCorrecto = _pRW.savType(bEntraPorElSitioCorrecto);
        // pBicho is saved through savPtr rather than savType, unlike the value fields around it.
        pBicho = _pRW.savPtr(pBicho);
        DescPosEntrada.Serialise(_pRW);
        aAnguloEntrada = _pRW.savType(aAnguloEntrada);
        DescPosEntradaHabitaculo.Serialise(_pRW);
        aAnguloEntradaHabitaculo = _pRW.savType(aAnguloEntradaHabitaculo);
        return 0;
    }

    public TPasajero()
    {
        this.bTieneAsiento = false;
        this.bEntrando = false;
        this.nIndice = 0;
        this.pAsiento = null;

        this.bEntraPorElSitioCorrecto = false;
        this.pBicho = null;

        this.DescPosEntrada.DP_NULL();
        this.aAnguloEntrada.SetZero();

        this.DescPosEntradaHabitaculo.DP_NULL();
        this.bEntraPorElSitioCorrecto = false;
        this.aAnguloEntradaHabitaculo.SetZero();
    }
}
/* TPasajero */
