using System.Text;

/// <summary>
/// Reads a destruction data file into a CGestorDestruccionesMapa. Error codes start at 2. Code 1
/// means the loader was used without a successful Init.
/// </summary>
public class CGestorDestruccionesMapaLoader
{
    public const int ERR_FICHERO_NO_EXISTE = 2;   //! El fichero no existe
    public const int ERR_GESTOR_NULO = 3;             //! El gestor de mascaras con el que nos hemos inicializado es nulo
    public const int ERR_CARGANDO_CABECERA = 4;       //! Error leyendo la cabecera del fichero
    public const int ERR_FICHERO_NOVALIDO = 5;        //! El fichero no es valido
    public const int ERR_VERSION_NOSOPORTADA = 6;     //! La version del fichero no es soportada 
    public const int ERR_EN_FICHERO = 7;              //! Error leyendo el fichero
    public const int ERR_CARGANDO_DATOS = 8;          //! Error cargando los datos de la amscara
    public const int ERR_CARGANDO_DATOS_PEGOTES = 9;  //! Error cargando los datos de los pegotes
    public const int ERR_CARGANDO_DATOS_MASCARAS = 10;  //! Error cargando los datos de las mascaras
    public const int ERR_CARGANDO_DESTRUCCIONESENCENDIDAS = 11;  //! Error cargando los datos de las mascaras
    public const int ERR_CARGANDO_MASCARASAPAGADAS = 12;  //! Error cargando los datos de las mascaras
    public const int ERR_ULTIMO = 13;

    private CFichero m_fEntrada;
    public CGestorDestruccionesMapa m_pGestorDestrucciones;
    private System.Text.StringBuilder m_stringBuilder;

    /// <summary>
    /// On error the loader stays unready, so Load reports 1 as well as reading nothing.
    /// </summary>
    public int Init(CFichero pFile, CGestorDestruccionesMapa pGestorDestrucciones)
    {
        int iErr = 0;
        if (iErr == 0 && pFile == null)
            iErr = ERR_FICHERO_NO_EXISTE;
        if (iErr == 0 && pGestorDestrucciones == null)
            iErr = ERR_GESTOR_NULO;

        if (iErr == 0)
        {
            // Inicializo los despues de generar
            m_stringBuilder = new System.Text.StringBuilder();
            m_fEntrada = pFile;
            m_pGestorDestrucciones = pGestorDestrucciones;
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
    /// Reads in this order: generic header, versioned header, destructions, destructions switched
    /// on, masks off per camera. The scene is associated only when everything loads without error,
    /// so a failed load leaves the manager unready. The header is read only when the loader is
    /// ready.
    /// </summary>
    public int Load(CEscenarioMundoVisual pEscenario)
    {
        int iErr = 0;
        if (!IsOk())
            iErr = 1;

        //Sacar la cabecera estandar que tiene que ser siempre la misma
        if (iErr == 0)
        {
            TFicheroDES_Header_Base tCabeceraGenerica = TFicheroDES_Header_Base.Load(m_fEntrada);
            // Magic value that every file of this family must start with.
            if (tCabeceraGenerica.uMagic != 0x53454446)
                iErr = ERR_FICHERO_NOVALIDO;
        }

        // Cabecera que contiene la información para esta versión concreta
        // Si este fichero se encuentra aquí, backref y el loader han arrancado correctamente la mision y por tanto ya han hecho comprobaciones de version
        // asi que no hay que comprobar la version del fichero desde este loader. 
        if (iErr == 0)
        {
            TFicheroDES_Header_v01_00 tCabecera = TFicheroDES_Header_v01_00.Load(m_fEntrada);

            // cargar las destrucciones básicas
            // Creamos el array de destrucciones con el tamaño necesario
            m_pGestorDestrucciones.m_adDestrucciones.Init(tCabecera.uNumDestrucciones);
            m_pGestorDestrucciones.m_adDestrucciones.Add(tCabecera.uNumDestrucciones);

            // Creamos el array con las mascaras apagadas en cada camara 
            m_pGestorDestrucciones.m_adadMascarasApagadasPorCamara.Init(tCabecera.uNumCamaras);
            m_pGestorDestrucciones.m_adadMascarasApagadasPorCamara.Add(tCabecera.uNumCamaras);

            // Creamos el array con las camaras que no estan traducidas
            m_pGestorDestrucciones.m_adCamarasTraducidas.Init(tCabecera.uNumCamaras);
            m_pGestorDestrucciones.m_adCamarasTraducidas.Add(tCabecera.uNumCamaras);

            // Todo empieza sin estar traducido
            for (uint j = 0; j < tCabecera.uNumCamaras && iErr == 0; j++)
                m_pGestorDestrucciones.m_adCamarasTraducidas[j] = false;

            if (m_fEntrada.Seek((int)tCabecera.uOffsetDestrucciones, CFichero.TTipoSeek.SET) != 0)
                iErr = ERR_EN_FICHERO;

            // Carga cada destruccion
            ByteBuffer buffer = new ByteBuffer();
            buffer.Allocate(32);
            // This loop has no iErr check, so every destruction's camera arrays are sized even
            // after an error. Only the reads are skipped.
            for (uint i = 0; i < tCabecera.uNumDestrucciones; i++)
            {
                m_stringBuilder.Clear();
                m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion.Init(tCabecera.uNumCamaras);
                m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion.Add(tCabecera.uNumCamaras);

                // Carga el nombre
                if (iErr == 0)
                {
                    if (m_fEntrada.Read(buffer.GetAddr(), 32) == 32)
                    {
                        int iCharPos = 0;
                        // Names are fixed 32-byte fields, ending at the first zero byte or at 32
                        // characters.
                        while (iCharPos < 32 && buffer.FetchU8(iCharPos) != '\0')
                        {
                            m_stringBuilder.Append(buffer.FetchChar(iCharPos));
                            iCharPos++;
                        }

                        m_pGestorDestrucciones.m_adDestrucciones[i].m_szNombre = m_stringBuilder.ToString();
                    }
                    else
                        iErr = ERR_CARGANDO_DATOS;
                }

                // Carga la informacion de cada camara
                for (uint j = 0; j < tCabecera.uNumCamaras && iErr == 0; j++)
                {
                    // Datos de los pegotes
                    if (iErr == 0 && CGestorDestruccionesMapa.CargaArrayDinamico(m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion[j].Pegotes.aduApagados, m_fEntrada) != 0)
                        iErr = ERR_CARGANDO_DATOS_PEGOTES;
                    // Datos de los pegotes
                    if (iErr == 0 && CGestorDestruccionesMapa.CargaArrayDinamico(m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion[j].Pegotes.aduEncendidos, m_fEntrada) != 0)
                        iErr = ERR_CARGANDO_DATOS_PEGOTES;

                    // Datos de las mascaras
                    if (iErr == 0 && CGestorDestruccionesMapa.CargaArrayDinamico(m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion[j].Mascaras.aduApagadas, m_fEntrada) != 0)
                        iErr = ERR_CARGANDO_DATOS_MASCARAS;
                    // Datos de las mascaras
                    if (iErr == 0 && CGestorDestruccionesMapa.CargaArrayDinamico(m_pGestorDestrucciones.m_adDestrucciones[i].m_adInformacion[j].Mascaras.aduEncendidas, m_fEntrada) != 0)
                        iErr = ERR_CARGANDO_DATOS_MASCARAS;

                }
            }

            // Cargamos las destrucciones encendidas
            if (m_fEntrada.Seek((int)tCabecera.uOffsetDestruccionesEncendidas, CFichero.TTipoSeek.SET) != 0)
                iErr = ERR_EN_FICHERO;

            // Num destrucciones encendidas
            uint uNumDestruccionesEncendidas = m_fEntrada.ReadUint();
            // ReadUint has no error result here, so a short file cannot be detected in this block.
            m_pGestorDestrucciones.m_adDestruccionesEncendidas.Init(uNumDestruccionesEncendidas, 5);
            m_pGestorDestrucciones.m_adDestruccionesEncendidas.Add(uNumDestruccionesEncendidas);

            for (uint i = 0; i < uNumDestruccionesEncendidas && iErr == 0; i++)
            {
                uint uIdDestruccion = m_fEntrada.ReadUint();
                m_pGestorDestrucciones.m_adDestruccionesEncendidas[i] = uIdDestruccion;
            }

            // Cargamos las mascaras apagadas
            if (m_fEntrada.Seek((int)tCabecera.uOffsetMascarasApagadas, CFichero.TTipoSeek.SET) != 0)
                iErr = ERR_EN_FICHERO;

            for (uint i = 0; i < tCabecera.uNumCamaras && iErr == 0; i++)
            {
                // Num mascaras apagadas en cada camara
                uint uNumMascarasApagadasEnCamara = m_fEntrada.ReadUint();
                m_pGestorDestrucciones.m_adadMascarasApagadasPorCamara[i].Init(uNumMascarasApagadasEnCamara);
                m_pGestorDestrucciones.m_adadMascarasApagadasPorCamara[i].Add(uNumMascarasApagadasEnCamara);

                for (uint j = 0; j < uNumMascarasApagadasEnCamara && iErr == 0; j++)
                {
                    // El ID de cada mascara. Esta traducido por el MSBManager original, por lo que de momento simplemente guardamos la información
                    uint uIdMascara = m_fEntrada.ReadUint();
                    m_pGestorDestrucciones.m_adadMascarasApagadasPorCamara[i][j] = uIdMascara;
                }
            }
        }

        if (iErr == 0)
        {
            m_pGestorDestrucciones.m_pEscenarioAsociado = pEscenario;
        }

        return iErr;
    }
}
