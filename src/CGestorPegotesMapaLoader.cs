/// <summary>
/// Reads a decal data file into a CGestorPegotesMapa. Error codes start at 2, and 1 means the
/// loader was not ready.
/// </summary>
public class CGestorPegotesMapaLoader
{
    public enum TErrores
    {
        ERR_FICHERO_NO_EXISTE = 2,   //! El fichero no existe
        ERR_GESTOR_NULO,             //! El gestor de mascaras con el que nos hemos inicializado es nulo
        ERR_CARGANDO_CABECERA,       //! Error leyendo la cabecera del fichero
        ERR_FICHERO_NOVALIDO,        //! El fichero no es valido
        ERR_VERSION_NOSOPORTADA,     //! La version del fichero no es soportada 
        ERR_CARGANDO_GRL,            //! Error cargando el bitmap de la libreria
        ERR_CARGANDO_DATOS,          //! Error cargando los datos de la amscara
        ERR_CARGANDO_PEGOTE,         //! Error cargando un pegote
        ERR_CARGANDO_PEGOTESENCENDIDOS,  //! Error cargando los datos de todos los pegotes encendidos
        ERR_ULTIMO
    }

    public class TPegoteEnDisco
    {
        public uint uId;
        public TVector3 vPosEnMundo;
        public TVectorI2 vPosEnMapa;
        public TVectorI2 vHotSpot;

        /// <summary>
        /// On-disk record: uint id, three floats for world position, and four ints for map position
        /// and hot spot. The hot spot is read but not used.
        /// </summary>
        public static TPegoteEnDisco Load(CFichero aFile)
        {
            TPegoteEnDisco pegote = new TPegoteEnDisco() { uId = aFile.ReadUint() };
            pegote.vPosEnMundo.x = aFile.ReadFloat();
            pegote.vPosEnMundo.y = aFile.ReadFloat();
            pegote.vPosEnMundo.z = aFile.ReadFloat();
            pegote.vPosEnMapa.x = aFile.ReadInt();
            pegote.vPosEnMapa.y = aFile.ReadInt();
            pegote.vHotSpot.x = aFile.ReadInt();
            pegote.vHotSpot.y = aFile.ReadInt();
            return pegote;
        }
    }

    private CFichero m_fEntrada;
    private CGestorPegotesMapa m_pGestorPegotes;

    public CGestorPegotesMapaLoader()
    {
        m_fEntrada = null;
    }

    public int Init(CFichero pFile, CGestorPegotesMapa pGestorPegotes)
    {
        int iErr = 0;
        if (iErr == 0 && pFile == null)
            iErr = (int)TErrores.ERR_FICHERO_NO_EXISTE;
        if (iErr == 0 && pGestorPegotes == null)
            iErr = (int)TErrores.ERR_GESTOR_NULO;

        if (iErr == 0)
        {
            // Inicializo los despues de generar
            m_fEntrada = pFile;
            m_pGestorPegotes = pGestorPegotes;
        }
        else
            End();

        return iErr;
    }

    public void End()
    {
        m_fEntrada = null;
    }
    public bool IsOk()
    {
        return m_fEntrada != null;
    }
    /// <summary>
    /// The manager is marked ready before loading so that Enciende accepts the initial decals. It
    /// is reset to not ready if any error occurs.
    /// </summary>
    public int Load()
    {
        int iErr = 0;
        if (!IsOk())
            return 1;

        //Sacar la cabecera estandar que tiene que ser siempre la misma
        TFicheroDES_Header_Base tCabeceraGenerica = TFicheroDES_Header_Base.Load(m_fEntrada);
        // Same magic value as the destruction file.
        if (tCabeceraGenerica.uMagic != 0x53454446)
            iErr = (int)TErrores.ERR_FICHERO_NOVALIDO;

        m_pGestorPegotes.m_bOk = true;

        // Cabecera que contiene la información para esta versión concreta
        // Si este fichero se encuentra aquí, backref y el loader han arrancado correctamente la mision y por tanto ya han hecho comprobaciones de version
        // asi que no hay que comprobar la version del fichero desde este loader. 
        if (iErr == 0)
        {
            TFicheroDES_Header_v01_00 DatosFuturos = TFicheroDES_Header_v01_00.Load(m_fEntrada);

            // Carga la streamingatlastex con los bitmaps. m_grlBitmaps pertenece al gestor
            // Funciona por si sola. Busca la ruta y usa el cargador correspondiente. Atlas Texture (uso el principal, el el caso de los pegotes).
            if (m_pGestorPegotes.m_grlBitmaps.Init(m_fEntrada) != 0)
                iErr = (int)TErrores.ERR_CARGANDO_GRL;

            // Cargar la información de los pegotes. Ya la tiene en la struct.
            if (m_fEntrada.Seek((int)DatosFuturos.uOffsetPegotes, CFichero.TTipoSeek.SET) != 0)
                iErr = (int)TErrores.ERR_CARGANDO_DATOS;

            if (iErr == 0)
            {
                // Crea el array donde guarda, en cada posicion, el array con los pegotes activos de esa camara
                m_pGestorPegotes.m_adadpPegotesPorCamara.Init(DatosFuturos.uNumCamaras);
                // Rellena camaras
                m_pGestorPegotes.m_adadpPegotesPorCamara.Add(DatosFuturos.uNumCamaras);

                // Luego carga los pegotes en si. 
                m_pGestorPegotes.m_adPegotes2D.Init(DatosFuturos.uNumPegotes);
                // Rellena el array con los pegotes
                m_pGestorPegotes.m_adPegotes2D.Add(DatosFuturos.uNumPegotes);

                for (uint i = 0; i < DatosFuturos.uNumPegotes && iErr == 0; i++)
                {
                    // Struct. De la que va guardandp
                    TPegoteEnDisco pegote = TPegoteEnDisco.Load(m_fEntrada);

                    // Lo pasamos al array. 
                    if (iErr == 0)
                    {
                        // Cargamos los datos de cada pegote 
                        m_pGestorPegotes.m_adPegotes2D[i].Init(pegote.vPosEnMundo, new TVector2(pegote.vPosEnMapa.x, pegote.vPosEnMapa.y), m_pGestorPegotes.m_grlBitmaps.GetBitmapName(pegote.uId));
                    }
                }
            }

            // Después guarda el array de pegotes activos en cada camara
            if (iErr == 0)
            {
                if (m_fEntrada.Seek((int)DatosFuturos.uOffsetPegotesEncendidos, CFichero.TTipoSeek.SET) != 0)
                    iErr = (int)TErrores.ERR_CARGANDO_DATOS;

                // This loop does not stop on iErr. Once an error is set, ids are still read but
                // the decals are not switched on.
                for (uint i = 0; i < DatosFuturos.uNumCamaras; i++)  // Bucle que recorre cada camara del escenario
                {
                    // Recupero el numero de pegotes por cada camara. Es el offset que le hemos dado desde el pre (por cada camara)
                    uint uNumPegotesEnCamara = m_fEntrada.ReadUint();
                    // inicializo el array correspondiente a la posición que toque
                    m_pGestorPegotes.PegotesEnCamara(i).Init(uNumPegotesEnCamara);

                    for (uint j = 0; j < uNumPegotesEnCamara; j++)   // De cada camara, los pegotes que tiene activos
                    {
                        uint uId = m_fEntrada.ReadUint();
                        
                            // Lo enciendo. Guardandolo en el array de pegotes con los activos
                            // Pero el false es que no es por destruccion
                            if (iErr == 0)
                                m_pGestorPegotes.Enciende(uId, i, false);
                    }
                }
            }
        }

        if (iErr != 0)
            m_pGestorPegotes.m_bOk = false;

        return iErr;
    }
}

public class TVersionGestorPegotesLoader
{
    public uint uVersion;
    public bool bLoad_v0100;
}
