using Unity.Mathematics;

/// <summary>
/// Describes an object's volume, either a vertical cylinder or an extruded polygon with a flat or
/// tilted cap. SetupComparable projects it into a screen silhouette for depth sorting.
/// </summary>
public class CGraphicVolume
{
    public const int TYPE_NONE = 0;
    public const int TYPE_CYLINDER = 1;
    public const int TYPE_POLYGON = 2;
    /// <summary>
    /// The low 4 bits hold the type, and higher bits hold flags such as FLAG_CAP_TILTED.
    /// </summary>
    public const int TYPE_MASK = 15;            //00001111
    public const int FLAG_CAP_TILTED = 16;      //00010000

    uint m_flags;

    // Versión cilíndrica
    struct VolCilindrico
    {
        public float m_fRadius;
        public float m_fHeight;
    }

    // Versión poligonal
    struct VolPoligonal
    {
        public uint m_nSides;              // número de vértices
        /// <summary>
        /// Vertex i and vertex i+1 (wrapping to 0) form side i, relative to the base centre.
        /// </summary>
        public TVector2[] m_paSides;          // origen del vector que representa la "cara" del poliedro. El final está implícito en 
                                           // el origen del siguiente.
        public TPlane3 m_planeCap;
    }
    VolCilindrico m_VolCilindrico;
    VolPoligonal m_VolPoligonal;

    // Estos vectores se usan para calcular la silueta y el rectángulo de graficos cuando
    // se crea el CComparable asociado (ver SetupComparable).
    // Son datos temporales, demasiado grandes para la pila, y que se pueden reusar de forma segura cuando
    // se use el SetupComparable. Dependeremos de que así sea, obviamente, si no lo es hay que compartir cuidadosamente.
    TVector2[] m_VerticesSuelo = new TVector2[100];
    float[] m_YVerticesTapa = new float[100];

    public CGraphicVolume()
    {
        m_flags = 0;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::InitCylinder/2
    //Description: Inicializa el volumen al volumen por defecto: un cilindro de
    //      dimensiones dadas
    //Parameters: fRadius: radio del cilindro en la base
    //-           fHeight: altura del cilindro
    //-----------------------------------------------------------------------------
    public int InitCylinder(float fRadius, float fHeight)
    {
        // Going from polygon to cylinder drops the vertex array. When the volume is already a
        // cylinder, nothing is freed.
        if (GetType() != TYPE_CYLINDER)
        {
            End(); // necesitas reinicializarlo
        }
        // Assigning the whole flag word also clears FLAG_CAP_TILTED.
        m_flags = TYPE_CYLINDER; // tipo defecto
        m_VolCilindrico.m_fHeight = fHeight;
        m_VolCilindrico.m_fRadius = fRadius;
        return Base.RET_OK;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::InitPolygon/1
    //Description: Inicializa el volumen a un Polígono de <nSides> lados
    //Parameters: nSides: número de lados del polígono
    //-----------------------------------------------------------------------------
    public int InitPolygon(uint nSides)
    {
        // The vertex array is reused only when the type and side count are unchanged. Otherwise a
        // new array is allocated and zeroed.
        if (GetType() != TYPE_POLYGON || m_VolPoligonal.m_nSides != nSides)
        {
            End();

            m_VolPoligonal.m_paSides = new TVector2[nSides];
            m_VolPoligonal.m_nSides = nSides;

            for (int i = 0; i < nSides; ++i)
            {
                m_VolPoligonal.m_paSides[i] = TVector2.Zero;
            }
        }

        // Resets the flag word, so a tilted cap flag is lost until SetPlaneCap sets it again.
        m_flags = TYPE_POLYGON;

        return Base.RET_OK;
    }

    public int InitPolygon(uint nSides, TPlane3 pPlane)
    {
        InitPolygon(nSides);
        // SetPlaneCap must run after InitPolygon because InitPolygon clears the tilt flag.
        SetPlaneCap(pPlane);

        return Base.RET_OK;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::End/0
    //Description: Libera los recursos del volumen
    //-----------------------------------------------------------------------------
    public void End()
    {
        // The cylinder fields and the cap plane are left as they are. Only the vertex array and
        // the flags are cleared.
        if (IsOk())
        {
            // Liberar el polígono (pero la silueta no la tocamos, que es de otro...)
            m_VolPoligonal.m_paSides = null;
            m_flags = 0;
        }
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::IsOk/0
    //Description: Comprueba si el volumen está listo
    //-----------------------------------------------------------------------------
    public bool IsOk()
    {
        return (GetType() != TYPE_NONE);
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetType/0
    //Description: Obtiene el tipo del volumen
    //-----------------------------------------------------------------------------
    public uint GetType()
    {
        return (m_flags & TYPE_MASK);
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::IsCapTilted/0
    //Description: Comprueba si la tapa superior es inclinada
    //-----------------------------------------------------------------------------
    public bool IsCapTilted()
    {
        return ((m_flags & FLAG_CAP_TILTED) != 0);
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetRadius/0
    //Description: Obtiene el radio del cilindro
    //-----------------------------------------------------------------------------
    public float GetRadius()
    {
        return m_VolCilindrico.m_fRadius;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetHeight/0
    //Description: Obtiene la altura del cilindro
    //-----------------------------------------------------------------------------
    public float GetHeight()
    {
        return m_VolCilindrico.m_fHeight;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetNVertices/0
    //Description: Obtiene el número de vértices en la base del poliedro
    //-----------------------------------------------------------------------------
    public uint GetNVertices()
    {
        return m_VolPoligonal.m_nSides;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetVertex/2
    //Description: Obtiene el vértice indicado en la base del poliedro
    //Parameters:
    //-- nVertex: índice del vértice
    //-- pPos: posición donde escribir el resultado
    //-----------------------------------------------------------------------------
    public void GetVertex(uint nVertex, ref TVector2 vPos)
    {
        vPos = m_VolPoligonal.m_paSides[nVertex];
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetPlaneCap/1
    //Description: Obtiene el plano que define la tapa inferior del cilindro
    //Parameters:
    //- plane_t *plane: puntero al plano a donde obtener la info
    //-----------------------------------------------------------------------------
    public void GetPlaneCap(ref TPlane3 plane)
    {
        plane.CopyFrom(m_VolPoligonal.m_planeCap);
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::GetVertexArray/0
    //Description: Obtiene el array donde están guardados los vértices
    //-----------------------------------------------------------------------------
    public TVector2[] GetVertexArray()
    {
        return m_VolPoligonal.m_paSides;
    }

    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetHorizontalCap/1
    //Description: Modifica el la altura del volumen con una tapa plana
    //Parameters:
    //- float fHeight: nueva altura del volumen
    //-----------------------------------------------------------------------------
    public void SetHorizontalCap(float fHeight)
    {
        // Clears the tilt flag before the type check, so a cylinder never keeps a tilt.
        m_flags &= (~(uint)FLAG_CAP_TILTED);

        if (GetType() == TYPE_POLYGON)
        {
            m_VolPoligonal.m_planeCap.x = m_VolPoligonal.m_planeCap.y = 0.0f;
            m_VolPoligonal.m_planeCap.z = 1.0f;
            // Stored as the plane z + dist = 0. For example, height 5 gives dist -5.
            m_VolPoligonal.m_planeCap.dist = -fHeight;
        }
        else
        {
            m_VolCilindrico.m_fHeight = fHeight;
        }
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetVertex/2
    //Description: Modifica los datos de uno de los vértices
    //Parameters:
    //- uint nVertex: número de vértice (desde 0 hasta nVertices-1)
    //- TVector2 Pos: nueva posición (relativa al centro de la base)
    //-----------------------------------------------------------------------------
    public void SetVertex(uint nVertex, TVector2 vPos)
    {
        // nVertex is not range checked. It must be below GetNVertices().
        m_VolPoligonal.m_paSides[nVertex] = vPos;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetPlaneCap/1
    //Description: Modifica la tapa superior (caso de un volumen poligonal con tapa inclinada)
    //Parameters:
    //-- plano: plano que define la tapa superior
    //-----------------------------------------------------------------------------
    public void SetPlaneCap(TPlane3 plane)
    {
        m_VolPoligonal.m_planeCap.CopyFrom(plane);
        // A plane with no x/y slope is horizontal and gets normalised to z = 1. For example,
        // (0,0,2,-10) becomes dist -5. A z of 0 would divide by zero here.
        if ((m_VolPoligonal.m_planeCap.x == 0.0f) && (m_VolPoligonal.m_planeCap.y == 0.0f))
        {
            m_flags &= (~(uint)FLAG_CAP_TILTED);
            m_VolPoligonal.m_planeCap.dist /= m_VolPoligonal.m_planeCap.z;
            m_VolPoligonal.m_planeCap.z = 1.0f;
        }
        else
        {
            m_flags |= FLAG_CAP_TILTED;
        }
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetRadio/1
    //Description: Modifica el radio del cilindro
    //Parameters:
    //- fRadius: nuevo radio del cilindro en la base
    //-----------------------------------------------------------------------------
    public void SetRadius(float fRadius)
    {
        m_VolCilindrico.m_fRadius = fRadius;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetHeight/1
    //Description: Modifica la altura del cilindro
    //Parameters:
    //- fHeight: nueva altura del cilindro
    //-----------------------------------------------------------------------------
    public void SetHeight(float fHeight)
    {
        m_VolCilindrico.m_fHeight = fHeight;
    }
    //-----------------------------------------------------------------------------
    //Name: CGraphicVolume::SetupComparable/4
    //Description: Inicializa un CComparable a partir de una instancia del propio volumen
    //Parameters:
    //-- pComparable: puntero al comparable a inicializar
    //-- pos: posición de la base del cilindro
    //-- angle: ángulo de girado
    //-- TInfoCamaraEscenarioVisual: estructura con la info de los giros y la transformación base para el escenario
    //-----------------------------------------------------------------------------
    public int SetupComparable(CComparableVolume pComparable, TVector3 pos, TAngulo angle, GE_TInfoCamaraEscenarioVisual pInfo)
    {
        TVector2 vP, vGPos;

        // COMUN
        //Calcular el vector de posición "rotada"
        vP = new TVector2();
        // vP is the base position turned into the camera's frame. The comparable is set up in that
        // frame, while the rectangle and silhouette use map coordinates.
        pInfo.pTransformacion.GirarEnMundo(ref vP, pos.x, pos.y);
        if (GetType() == TYPE_CYLINDER)
        {
            //Caso estroadicionalmente fácil... sólo debemos calcular la bounding box, la silueta y el plano
            TVector2 vCentroMapa;
            float fRadiusMapaY, fHeightMapaZ;
            // Map-space sizes come from separate transforms: the radius seen along Y and the
            // height seen as vertical screen offset. The horizontal extent uses the world radius
            // directly.
            fRadiusMapaY = pInfo.pTransformacion.MundoAMapaY(m_VolCilindrico.m_fRadius);
            fHeightMapaZ = pInfo.pTransformacion.MundoAMapaZ(m_VolCilindrico.m_fHeight);
            float fXmin, fYmin, fXmax, fYmax;
            //Calculamos bounding box
            vCentroMapa = new TVector2();
            pInfo.pTransformacion.MundoAMapa(ref vCentroMapa, pos);
            fXmin = vCentroMapa.x - m_VolCilindrico.m_fRadius;
            // The top of the rectangle is raised by the projected height so that the cylinder's
            // top is covered.
            fYmin = vCentroMapa.y - fRadiusMapaY - fHeightMapaZ;
            fXmax = vCentroMapa.x + m_VolCilindrico.m_fRadius;
            fYmax = vCentroMapa.y + fRadiusMapaY;

            // Añadimos el "truncando hacia el lado negativo". 
            // Por desgracia, si el rectángulo no se inicia sobre un punto de la parrilla de mosaicos,
            // NO podemos simplemente dar la más pequeña exterior (con ceiling) y la más grande exterior (con floor), 
            // al contrario que para los rectángulos que enmarcan bitmaps, donde sí se podía conseguir generar lados 
            // que fueran múltiplo del tamaño de tile.
            // El problema es que si sólo vamos un incremento en 'b' por encima del punto de la parrilla nos va a quedar
            // redondeado a un tercio de tile menos de lo que realmente queremos. Y si vamos un incremento en 'a' por debajo
            // de la parrilla nos queda redondeado a un tercio más de lo que queremos. En ambos casos, es por la generosidad
            // del estándar en redondear hacia arriba lo que vaya por encima de 1.3333. Por cierto, hasta 1.3333 0 -1.33333 
            // se queda en 1.3333... o -1.3333...,  lo normal...
            pComparable.m_GfxRect.x = (int)math.floor(fXmin);
            pComparable.m_GfxRect.y = (int)math.floor(fYmin);
            pComparable.m_GfxRect.w = ((int)math.ceil(fXmax) - pComparable.m_GfxRect.x);
            pComparable.m_GfxRect.h = ((int)math.ceil(fYmax) - pComparable.m_GfxRect.y);

            // Only the width is tested, twice, so a zero-height rectangle with non-zero width
            // still goes on.
            if ((pComparable.m_GfxRect.w == 0) && (pComparable.m_GfxRect.w == 0))
            {
                return Base.RET_FAIL;
            }
            //Inicializar el comparable
            if (pComparable.InitCylinder(new TVector3(vP.x, vP.y, pos.z), m_VolCilindrico.m_fRadius, m_VolCilindrico.m_fHeight) != Base.RET_OK)
            {
                return Base.RET_FAIL;
            }
            //El poner la silueta a mano es una ñapa, optimizar a nivel comparable si se usa mucho
            pComparable.m_Silueta.Init(4);
            pComparable.m_Silueta.SetVertex(0, new TVector2(fXmin, fYmin));
            pComparable.m_Silueta.SetVertex(1, new TVector2(fXmin, fYmax));
            pComparable.m_Silueta.SetVertex(2, new TVector2(fXmax, fYmax));
            pComparable.m_Silueta.SetVertex(3, new TVector2(fXmax, fYmin));
            pComparable.m_Silueta.CalcNormals();
        }
        else
        {
            // With the cap stored as z + dist = 0, a positive dist puts the cap below the base.
            // The small epsilon lets a cap just above zero through.
            if (m_VolPoligonal.m_planeCap.dist > 0.0001f)
            {
                // Si la tapa no es negativa no somos visibles. 
                return Base.RET_FAIL;
            }
            //Caso decente, generar geometría rotada 2D, silueta y rectángulo visible
            //Pasar del ángulo de girado a seno y coseno
            float fCosAng, fSinAng;
            // The object's own angle turns the vertices for screen projection.
            angle.SinCos(out fSinAng, out fCosAng);
            //Crear ángulo a partir de "lookat-z" y ángulo de tileado
            TAngulo relAngle = new TAngulo();
            // The angle relative to the camera turn is used for the depth-test geometry and the
            // tilted plane.
            relAngle.SetResta(angle, pInfo.giro);
            //Pasar el ángulo relativo a sen y coseno
            float fRCosAng, fRSinAng;
            relAngle.SinCos(out fRSinAng, out fRCosAng);
            //Si la tapa está inclinada hay que rotarla set
            //Calcular la proyección de la inclinación en el plano de tileado
            TPlane3 plane = new TPlane3();
            if (IsCapTilted())
            {
                TVector3 vNormRotada = new TVector3();
                GlobalMembers.RotateVectorZ(ref vNormRotada, (TVector3)m_VolPoligonal.m_planeCap, fRCosAng, fRSinAng);
                plane.x = vNormRotada.x;
                plane.y = vNormRotada.y;
                plane.z = vNormRotada.z;
                //Ahora set
                float fRTiltCapZ = -m_VolPoligonal.m_planeCap.dist / m_VolPoligonal.m_planeCap.z;
                GlobalMembers.CalcPlaneDist(ref plane, new TVector3(vP.x, vP.y, pos.z + fRTiltCapZ));
            }
            else
            {
                //Caso fácil, plano cteZ
                plane.x = 0.0f; plane.y = 0.0f; plane.z = 1.0f;
                // For a flat cap, the plane is made relative to pos.z.
                plane.dist = m_VolPoligonal.m_planeCap.dist - pos.z;
            }
            //Rotar todos los vértices con el ángulo dado
            // Y cálculo de quién es mín/máx en X
            uint nMinX, nMaxX, nMinCapY, nMaxY;
            // All extreme indices start at vertex 0. Ties keep the earlier index. Because of the
            // else-if, vertex 0 can never be both the min and the max in X.
            nMinX = nMaxX = nMinCapY = nMaxY = 0;
            for (uint i = 0; i < m_VolPoligonal.m_nSides; i++)
            {
                //Rotar el vértice actual
                vGPos = new TVector2();
                TVector3 vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos = new TVector3();

                GlobalMembers.RotateVector(ref vGPos, m_VolPoligonal.m_paSides[i], fCosAng, fSinAng);
                vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.x = vGPos.x + pos.x;
                vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.y = vGPos.y + pos.y;
                vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.z = pos.z;

                //Transformación en este punto
                pInfo.pTransformacion.MundoAMapa(ref m_VerticesSuelo[i], vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos);

                //Como en m_GfxRect no metemos Z...
                //Sacar Y a transformada
                //Obtener Z de tapa para este (x,y) punto del poly
                if (IsCapTilted())
                {
                    // The tilted cap height is taken at the unturned local vertex, so the plane is
                    // evaluated in the volume's own frame.
                    vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.z = GlobalMembers.CalcZOfPlane(m_VolPoligonal.m_planeCap, m_VolPoligonal.m_paSides[i].x, m_VolPoligonal.m_paSides[i].y);
                }
                else
                {
                    vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.z = -m_VolPoligonal.m_planeCap.dist;
                }
                //Z mundo => Coordenada Y del vértice de la tapa en mapa
                m_YVerticesTapa[i] = m_VerticesSuelo[i].y - pInfo.pTransformacion.MundoAMapaZ(vTerceraFormaOscuraDeModelarUnPuntoCompletoConReferenciaALaTapaPorCiertoSiempre3NoSonNecesariasDos.z);

                // Máximos y mínimos en X del suelo (intuitivamente: el rectángulo "histórico")
                if (m_VerticesSuelo[i].x < m_VerticesSuelo[nMinX].x)
                {
                    nMinX = i;
                }
                else if (m_VerticesSuelo[i].x > m_VerticesSuelo[nMaxX].x)
                {
                    nMaxX = i;
                }
                // Máximos y mínimos en Y de la tapa (intuitivamente: ´ocupación de la tapa en memoria de la cámara)
                if (m_YVerticesTapa[i] < m_YVerticesTapa[nMinCapY])
                {
                    nMinCapY = i;
                }
                if (m_VerticesSuelo[i].y > m_VerticesSuelo[nMaxY].y)
                {
                    nMaxY = i;
                }
            }
            //Preparar el rectángulo gráfico (necesitamos tanto el mínimo de la tapa como el de la base, y el complementario máximo)

            pComparable.m_GfxRect.x = (int)math.floor(m_VerticesSuelo[nMinX].x);
            // The top comes from the highest cap vertex and the bottom from the lowest floor
            // vertex, so the rectangle covers both outlines.
            pComparable.m_GfxRect.y = (int)math.floor(m_YVerticesTapa[nMinCapY]);
            pComparable.m_GfxRect.w = ((int)math.ceil(m_VerticesSuelo[nMaxX].x) - pComparable.m_GfxRect.x);
            pComparable.m_GfxRect.h = ((int)math.ceil(m_VerticesSuelo[nMaxY].y) - pComparable.m_GfxRect.y);

            // As in the cylinder case, only the width is checked.
            if ((pComparable.m_GfxRect.w == 0) && (pComparable.m_GfxRect.w == 0))
            {
                return Base.RET_FAIL;
            }
            TVector3 plane2_Z_PosRef = new TVector3(vP.x, vP.y, pos.z);
            //Inicializar el comparable
            if (pComparable.InitPolygon(plane2_Z_PosRef, m_VolPoligonal.m_nSides, plane) != Base.RET_OK)
            {
                return Base.RET_FAIL;
            }
            //Pasar la silueta, calculando antes si el volumen resulta 'cóncavo' o no
            // Opción barata (al menos en la versión actual, torero)
            // Si girando en sentido horario el área es de signo positivo, es cóncavo
            float fArea = 0.0f;
            uint i1 = 0;
            uint i2 = m_VolPoligonal.m_nSides - 1;
            for (; i2 > 0; i2--)
            {
                uint i3 = (i1 + 1) % m_VolPoligonal.m_nSides;
                // For nSides of 1, the loop does not run and the area stays 0, which takes the
                // concave branch.
                fArea += (m_VerticesSuelo[i1].x - m_VerticesSuelo[i1 + 1].x) * (m_YVerticesTapa[i3] - m_YVerticesTapa[i1 + 1]) - (m_VerticesSuelo[i3].x - m_VerticesSuelo[i1 + 1].x) * (m_YVerticesTapa[i1] - m_YVerticesTapa[i1 + 1]);
                i1++;
            }
            if (fArea >= 0.0f)
            {
                // VOLUMEN CONCAVO
                pComparable.m_flags |= CComparableVolume.FLAG_CONCAVE;
                //Suministrarle el comparable los vértices
                //En el caso cóncavo, podemos hacer el rectángulo (con float) ligeramente inferior hasta que
                // la línea del suelo desde minX a maxX se haya traspasado
                bool bSeguirSuelo = true;
                // The concave silhouette walks the floor from minX to maxX, then keeps going
                // forward around the cap outline. It ends up with nSides + 2 points.
                uint nNSidesSilueta = m_VolPoligonal.m_nSides + 2;
                pComparable.m_Silueta.Init(nNSidesSilueta);
                for (uint k = 0, j = nMinX; k < nNSidesSilueta; k++)
                {
                    if (bSeguirSuelo)
                    {
                        pComparable.m_Silueta.SetVertex(k, new TVector2(m_VerticesSuelo[j].x, m_VerticesSuelo[j].y));
                        if (j == nMaxX)
                        {
                            bSeguirSuelo = false;
                        }
                        else
                        {
                            j = (j + 1) % m_VolPoligonal.m_nSides;
                        }
                    }
                    else
                    {
                        pComparable.m_Silueta.SetVertex(k, new TVector2(m_VerticesSuelo[j].x, m_YVerticesTapa[j]));
                        j = (j + 1) % m_VolPoligonal.m_nSides;
                    }
                }
            }
            else
            {
                // VOLUMEN CONVEXO
                bool bSeguirSuelo = true;
                // The convex silhouette walks the floor from minX to maxX, then walks back along
                // the cap. For example, with 6 sides, minX=1 and maxX=4, it has (3*2)+2 = 8
                // points.
                uint nNSidesSilueta = ((nMaxX - nMinX + m_VolPoligonal.m_nSides) % m_VolPoligonal.m_nSides) * 2 + 2;
                pComparable.m_Silueta.Init(nNSidesSilueta);
                for (uint k = 0, j = nMinX; k < nNSidesSilueta; k++)
                {
                    if (bSeguirSuelo)
                    {
                        pComparable.m_Silueta.SetVertex(k, new TVector2(m_VerticesSuelo[j].x, m_VerticesSuelo[j].y));
                        if (j == nMaxX)
                        {
                            bSeguirSuelo = false;
                        }
                        else
                        {
                            j = (j + 1) % m_VolPoligonal.m_nSides;
                        }
                    }
                    else
                    {
                        pComparable.m_Silueta.SetVertex(k, new TVector2(m_VerticesSuelo[j].x, m_YVerticesTapa[j]));
                        // Stepping backward with + nSides avoids uint wrap-around below zero.
                        j = (j - 1 + m_VolPoligonal.m_nSides) % m_VolPoligonal.m_nSides;
                    }
                }
            }
            //Normales para el comparable
            pComparable.m_Silueta.CalcNormals();

            // Cálculo de normales a los lados del volumen e información de la silueta
            TVector2 vMin = new TVector2();
            TVector2 vMax = new TVector2();
            TVector2 vAux1 = new TVector2();
            TVector2 vAux2 = new TVector2();
            TVector2 vAux5 = new TVector2();
            TLine2 line = new TLine2();
            for (uint i = 0; i < m_VolPoligonal.m_nSides; i++)
            {
                // Vertex 0 and vertex 1 are turned once. Turned vertex 0 is kept in vAux2 so that
                // the last side can close back to it without turning it again.
                if (i == 0)
                {
                    //Caso particular, calcular rotado el primero y el siguiente y hacer un copy al penúltimo para luego darle un resta a este último 
                    //para recrear el cierre correcto del polígono
                    //Sumar y rotar vértice i=0
                    GlobalMembers.AddRotatedVector(ref vAux5, vP, m_VolPoligonal.m_paSides[i], fRCosAng, fRSinAng);

                    vAux2 = vAux5;
                    //Sumarle también al siguiente set
                    TVector2 vTempPolyVertice = (m_VolPoligonal.m_nSides == 1)
                        ? TVector2.Zero : m_VolPoligonal.m_paSides[i + 1];
                    GlobalMembers.AddRotatedVector(ref vAux1, vP, vTempPolyVertice, fRCosAng, fRSinAng);

                    // primer punto
                    vMin = vAux5;
                    vMax = vAux5;
                }
                else if (i < m_VolPoligonal.m_nSides - 1)
                {
                    //Caso normal
                    vAux5 = vAux1;

                    // Sumar y rotar vertice
                    GlobalMembers.AddRotatedVector(ref vAux1, vP, m_VolPoligonal.m_paSides[i + 1], fRCosAng, fRSinAng);
                }
                else
                {
                    //Caso particular: Usar los rotados de i=0 que ya habíamos calculado set
                    vAux5 = vAux1;
                    vAux1 = vAux2;
                }
                // Empezar calculo del nuevo lado
                GlobalMembers.SetLine(ref line, vAux5, vAux1);

                // Side i runs from vertex i to vertex i+1 (wrapping to 0), in the camera-relative
                // frame.
                pComparable.SetSideNormal(i, line);

                // Calcular delimitadores siluetas polígono
                if (vAux5.x < vMin.x)
                {
                    vMin = vAux5;
                }
                if (vAux5.x > vMax.x)
                {
                    vMax = vAux5;
                }
            }
            // terminar calculo silueta poligonal
            pComparable.SetEndpoints(vMin, vMax);

            // calculo silueta inclinada
            if (IsCapTilted())
            {
                // Sentinel below any expected cap height. A cap entirely below -100000 would leave
                // fMax at the sentinel.
                float fMax = -100000.0f;
                float fTemp;
                for (uint k1 = 0; k1 < m_VolPoligonal.m_nSides; k1++)
                {
                    fTemp = GlobalMembers.CalcZOfPlane(m_VolPoligonal.m_planeCap, m_VolPoligonal.m_paSides[k1].x, m_VolPoligonal.m_paSides[k1].y);
                    if (fMax < fTemp)
                    {
                        fMax = fTemp;
                    }
                }
                // The maximum height is the base z plus the highest cap point over the vertices.
                pComparable.m_VolPoligonal.m_fMaxHeight = pos.z + fMax;
            }
            else
            {
                // For a flat cap, the maximum height is the base z plus the cap height.
                pComparable.m_VolPoligonal.m_fMaxHeight = pos.z - m_VolPoligonal.m_planeCap.dist;
            }
        }
        return Base.RET_OK;
    }
    public enum TCompareResult
    {
        INFRONT = 1,
        UNKNOWN = 0,
        BEHIND = -1
    }
}
