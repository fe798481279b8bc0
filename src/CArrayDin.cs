/// <summary>
/// Growable array with used count m_uUsados and allocated slots m_uDisponibles; slots past
/// m_uUsados hold no live data. Indexers and Dato do no bounds check against m_uUsados, only
/// against the underlying array.
/// </summary>
public class CArrayDin<Tipo> where Tipo : new() {

    private bool m_bOk;
    private uint m_uAmpliacion; // en que medida crece si es insuficiente
    private uint m_uDisponibles; // # de elementos alojados aveces
    private uint m_uUsados; // numero de elementos realmente usados (m_uDisponibles>=m_uUsados)
    private Tipo[] m_pDatos; // offset a los datos
    readonly private string m_pUser;

    // CONSTRUCTORA
    public CArrayDin() // sin argumentos
    {
        this.m_bOk = false; this.m_uAmpliacion = 0; this.m_uDisponibles = 0; this.m_uUsados = 0; this.m_pDatos = null; this.m_pUser = "CArrayDin sin USER";
    }

    // CONSTRUCTORA PARAMETRIZADA CON USUARIO
    public CArrayDin(string pUser) {
        this.m_bOk = false; this.m_uAmpliacion = 0; this.m_uDisponibles = 0; this.m_uUsados = 0; this.m_pDatos = null; this.m_pUser = pUser;
    }

    // INICIALIZADORA
    // Inicializa el arrat dinamico con el numero indicado de tipos alojados y
    // la posiblidad de aumentar de tamaño cunado se requiera.
    // Si uNum es cero el array no tiene nada a lojado
    // Si uAmpliacion es cero se amplia de 1 en 1
    // Si NO es posible alojar uNum=1 ==> false error
    public bool Init(uint uNum = (0), uint uAmpliacion = (1)) {

        // Resets any previous contents first, so calling Init twice discards all earlier elements.
        End(); // por si existia anteriormente
        if (uNum != 0) {
            // normal

            m_pDatos = new Tipo[uNum];
            if (m_pDatos != null) {
                // Correcto siguiente
                this.m_uDisponibles = (uNum);
                // A growth step of zero is stored as 1, so Add can always make room.
                this.m_uAmpliacion = ((uAmpliacion) > 0 ? (uAmpliacion) : (1));
                this.m_bOk = true;
            }

        }
        else {
            // With uNum zero no storage is allocated yet; the first Add allocates it through the
            // growth branch.
            this.m_pDatos = null;
            this.m_uDisponibles = (uNum);
            this.m_uAmpliacion = ((uAmpliacion) > 0 ? (uAmpliacion) : (1));
            this.m_bOk = true;
        }
        return (this.m_bOk); // true o false por no poder asignar uNum=1
    }

    // DESTRUCTORA
    // Libera todos los recursos asignados
    // Pone el array inutilizable
    // Si ya estaba creado no hace nada
    public void End() {
        if (this.m_bOk) {
            this.m_bOk = false; this.m_uAmpliacion = 0; this.m_uDisponibles = 0; this.m_uUsados = 0; this.m_pDatos = null;
        }
    }

    //###########################################################################
    //  IMPORTANTE
    //     LOS METODOS QUE MODIFICAN PERMANENTEMENTE LA ESTRUCTURA DE ESTE ARRAY
    //     OJO EN USO SIMULTANEA CON FORWARD ITERATOR
    //###########################################################################

    //***************************************************************************
    // Anade uNum elementos al array (activo)
    // Si no hay espacio suficiente aloja un nuevo array mas grande y
    // mete los datos en el nuevo. Apunta al nuevo array de datos
    // Devuelve el numero de elementos disponible o -1 si ERROR
    //
    // Nota.- esta constantemente llamando al inicializar el array con entradas
    // vacia es decir var.init(numericas)
    //***************************************************************************
    public int Add(uint uNum = (1)) {
        int iNumUsadoAnt = -1; // -1 falta de elementos o caso normal uNum==0
        if (uNum != 0) {
            // Fast path: each new slot gets a fresh Tipo from new(), so added entries are never
            // left at default.
            if ((this.m_uUsados + uNum) <= this.m_uDisponibles) {
                // hay sitio de sobra
                iNumUsadoAnt = (int)this.m_uUsados;
                for (uint ui = 0; ui < uNum; ui++) {
                    this.m_pDatos[this.m_uUsados + ui] = new Tipo();
                }
                this.m_uUsados += uNum;
            }
            else {
                // no queda sitio, hay q aumentar de tamaño
                uint uNumAlojar = this.m_uUsados + ((uNum) > (this.m_uAmpliacion) ? (uNum) : (this.m_uAmpliacion));
                Tipo[] paux = new Tipo[uNumAlojar];
                Tipo[] pauxAntiguo = null;
                if (paux != null) {
                    // aloje correcto
                    pauxAntiguo = this.m_pDatos;
                    // copia del array antiguo
                    for (int iContador = 0; iContador < this.m_uUsados; iContador++) {
                        paux[iContador] = pauxAntiguo[iContador];
                    }
                    this.m_uDisponibles = uNumAlojar;
                    pauxAntiguo = null;
                    this.m_pDatos = paux; // direccionar al nuevo array

                    // After growing there is room for uNum, so this recursive call always takes
                    // the fast path and returns the old used count.
                    iNumUsadoAnt = this.Add(uNum); // recursividad 
                }
            }
        }
        // Returns the index of the first added element, or -1 when uNum is zero.
        return (iNumUsadoAnt);
    }

    //***************************************************************************
    // Borra un elemento segun su numero de orden
    //***************************************************************************
    public bool Del(uint uId) {
        // Shifts later elements down one place and clears the freed last slot; an out-of-range uId
        // is ignored yet still returns true.
        if ((this.m_uUsados != 0) && (uId < this.m_uUsados)) {
            this.m_uUsados--;
            while (uId < this.m_uUsados) {
                this.m_pDatos[uId] = this.m_pDatos[uId + 1];
                uId++;
            }
            this.m_pDatos[uId] = default(Tipo); // Liberacion
        }
        return (true);
    }

    //***************************************************************************
    // Borra varios elemetos preservando el uInicio los uNumber siguientes
    // si uInicio no es correcto no borra ninguno retornando false
    //***************************************************************************
    public bool Del(uint uInicio, uint uFin) {
        // Range is inclusive of uFin. Each Del shifts the elements left, so the element at
        // uInicio is deleted once per position of the range. Example: Del(0,3) on five elements
        // removes the original 0, 1, 2 and 3.
        if ((uInicio > uFin) || (uInicio > this.m_uUsados)) {
            return (false);
        }
        bool bOk = true;
        for (uint ui = uInicio; (ui <= uFin) && (uInicio < this.m_uUsados); ui++) {
            bOk = bOk && this.Del(uInicio); // operacion logica AND volatil 
        }
        return (bOk);
    }

    //***************************************************************************
    // Aloja nuevo espacio para el array dando el tamaño a alojar
    // Pueden perderse datos
    //***************************************************************************
    public bool Resize(uint uNum) {

        Tipo[] paux = null;
        // Shrinking below the used count is refused and returns false; allocated capacity is
        // replaced but m_uUsados is kept.
        if (uNum >= this.m_uUsados) {
            paux = new Tipo[uNum];
            if (paux != null) {
                // aloje correcto
                // copia del array antiguo
                for (int iContador = 0; iContador < this.m_uUsados; iContador++) {
                    paux[iContador] = this.m_pDatos[iContador];
                }
                this.m_uDisponibles = (uNum);
                this.m_pDatos = paux; // direccionar al nuevo array
            }
        }
        return (paux != null); // aloje true or false en caso de faltar recursos 
    }

    //***************************************************************************
    // Pone a cero todosus valores pero continue activo
    //***************************************************************************
    public bool Free() {
        // Clears only the used slots and keeps the allocation, so later Adds reuse the capacity.
        for (uint ui = 0; ui < this.m_uUsados; ui++) {
            this.m_pDatos[ui] = default(Tipo);
        }
        this.m_uUsados = 0;
        return (true);
    }
    //***************************************************************************
    // Retorna el indice del dato que coincide con el pasado como argumento, si no
    // lo encuentra entonces retorna -1
    //***************************************************************************
    public int Indice(Tipo pDato) {
        for (int iIndice = 0; iIndice < this.m_uUsados; iIndice++) {
            // Compares references through object, so value types are boxed and never match; for
            // classes only the same instance matches.
            if ((object)pDato == (object)this.m_pDatos[iIndice])
                return (iIndice);
        }
        return (-1);
    }

    //### funciones utilitarios ##################################
    public bool IsOk() {
        return (this.m_bOk);
    }

    public uint Size() {
        return (this.m_uUsados);
    }

    public Tipo Dato(uint uId) {
        return (m_pDatos[uId]);
    }

    public Tipo GetDato(uint uId) {
        return (m_pDatos[uId]);
    }
    //### Operadores virtuales de indexacion. Operador []#########################
    public Tipo this[int uIndice] // Operador lectura y asignacion
    {
        get {
            return (m_pDatos[uIndice]);
        }
        set {
            m_pDatos[uIndice] = value;
        }
    }
    public Tipo this[uint uIndice] // Operador lectura y asignacion
    {
        get {
            return (m_pDatos[uIndice]);
        }
        set {
            m_pDatos[uIndice] = value;
        }
    }
}
