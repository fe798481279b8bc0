using System;
using static GlobalMembers;
using UnityEngine;
using Application = UnityEngine.Device.Application;
using Object = System.Object;
using Random = UnityEngine.Random;
using Array = System.Array;

public class CCuadriculaInv : ISavRWSerialise
{
    /// <summary> Side of one grid cell in pixels, as CVentanaCuadriculaInv draws and hit-tests the cells. </summary>
    public const int TAM_CELDACUAD_PIXELS = 50;
    private bool m_bOk;
    private CBicho m_pBichoPropietario;
    private TInfoCuadricula m_InfoCuadricula = new TInfoCuadricula();
    private CLinkedListPtr<TInfoObjeto> m_ListaObjetos = new CLinkedListPtr<TInfoObjeto>();
    private CLinkedListPtrIterator<TInfoObjeto> m_TInfoObjeto_Iter = new CLinkedListPtrIterator<TInfoObjeto>();

    public CCuadriculaInv()
    {
        m_bOk = false;
    }

    public int Init(CBicho pBicho, int _iAncho, int _iAlto, TipoCuadricula.Val _TipoCuadricula)
    {
        BorraVars();

        m_pBichoPropietario = pBicho;

        m_InfoCuadricula.iAncho = _iAncho;
        m_InfoCuadricula.iAlto = _iAlto;
        m_InfoCuadricula.TipoCuadricula = _TipoCuadricula;

        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (m_bOk)
        {
            LiberaVars();
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }


    //- consultoras --

    //- plantea las consultas oportunas y devuelve 1 si no ha podido insertar el bicho ------
    public int InsertaBicho(CBicho pBicho, bool bAunqueNoQuepa = false)
    {
        // 1 means not inserted; it stays 1 when the item does not fit and bAunqueNoQuepa is false.
        int iRetVal = 1;
        int NewCoordX = 0, NewCoordY = 0;
        bool bNewRotado = false;

        // With bAunqueNoQuepa the fit check is skipped and the item goes in at cell 0,0,
        // unrotated, even if it overlaps others.
        if (bAunqueNoQuepa || CompruebaSiCabe(pBicho, ref NewCoordX, ref NewCoordY, ref bNewRotado))
        {
            iRetVal = InsertaEnCoordenadas(pBicho, NewCoordX, NewCoordY, bNewRotado);
        }

        return iRetVal;
    }

    //- saca el bicho de la cuadricula, y de la lista, eso si..únicamente hace un 'Saca', no uun 'Borra', o sea que
    //- el TInfoObjeto no se destructura......
    //- Devuelve siempre 0
    public int SacaBicho(CBicho pBicho)
    {
        // Only the first entry holding this item is taken out; a duplicate entry would stay in the
        // list.
        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        TInfoObjeto pInfoObjetoSacar = null;
        while (!m_TInfoObjeto_Iter.IsAtEnd && pInfoObjetoSacar == null)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;

            if (ReferenceEquals(pInfoObjeto.pBicho, pBicho))
            {
                pInfoObjetoSacar = pInfoObjeto;
            }

            m_TInfoObjeto_Iter++;
        }
        m_TInfoObjeto_Iter.End();

        if (pInfoObjetoSacar != null)
        {
            m_ListaObjetos.Saca(pInfoObjetoSacar);

            // por si acaso..
            pInfoObjetoSacar = null;
        }

        return 0;
    }


    public TInfoCuadricula GetInfoCuadricula()
    {
        return m_InfoCuadricula;
    }

    public CBicho GetPropietario()
    {
        return m_pBichoPropietario;
    }

    public CLinkedListPtr<TInfoObjeto> GetListaObjetos()
    {
        return m_ListaObjetos;
    }

    //- Dadas unas coordenadas de la cuadrícula, devuelve el objeto que hay en la misma, o null si no hay ninguno
    public TInfoObjeto GetObjetoEnCoordenadasCuadricula(int x, int y)
    {
        // Items being dragged are skipped, so a dragged item never blocks or answers a cell
        // lookup.
        TInfoObjeto pRetVal = null;

        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        while (!m_TInfoObjeto_Iter.IsAtEnd && pRetVal == null)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;

            if (!pInfoObjeto.bSiendoArrastrado)
            {
                TInfoBichoEnCuadricula bic = pInfoObjeto.pBicho.GetInfoBichoEnCuadricula();
                int iCoordyAux1 = pInfoObjeto.coordy;
                // The occupied range uses iDimCX and iDimCY as stored, without swapping for
                // bRotado; a 2x3 item at 1,1 covers x 1..2 and y 1..3.
                int iCoordyAux2 = pInfoObjeto.coordy + bic.iDimCY - 1;
                if (y >= iCoordyAux1 && y <= iCoordyAux2)
                {
                    int iCoordxAux1 = pInfoObjeto.coordx;
                    int iCoordxAux2 = pInfoObjeto.coordx + bic.iDimCX - 1;
                    if (x >= iCoordxAux1 && x <= iCoordxAux2)
                    {
                        pRetVal = pInfoObjeto;
                    }
                }
            }

            m_TInfoObjeto_Iter++;
        }
        m_TInfoObjeto_Iter.End();

        return pRetVal;
    }

    //- Dadas unas coordenadas de la cuadrícula, hace uan búsqueda para encontrar el bicho que hay en la misma, ignorando
    //- a dos bichos concretos
    public TInfoObjeto GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(int x, int y, CBicho pBicho, CBicho pBicho2 = null)
    {
        TInfoObjeto pRetVal = null;

        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        while (!m_TInfoObjeto_Iter.IsAtEnd && pRetVal == null)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;

            // Both ignored items are compared by reference; a null pBicho2 ignores nothing extra.
            if (!pInfoObjeto.bSiendoArrastrado
                && !ReferenceEquals(pInfoObjeto.pBicho, pBicho) && !ReferenceEquals(pInfoObjeto.pBicho, pBicho2))
            {
                TInfoBichoEnCuadricula bic = pInfoObjeto.pBicho.GetInfoBichoEnCuadricula();
                int iCoordyAux1 = pInfoObjeto.coordy;
                int iCoordyAux2 = pInfoObjeto.coordy + bic.iDimCY - 1;
                if (y >= iCoordyAux1 && y <= iCoordyAux2)
                {
                    int iCoordxAux1 = pInfoObjeto.coordx;
                    int iCoordxAux2 = pInfoObjeto.coordx + bic.iDimCX - 1;
                    if (x >= iCoordxAux1 && x <= iCoordxAux2)
                    {
                        pRetVal = pInfoObjeto;
                    }
                }
            }

            m_TInfoObjeto_Iter++;
        }
        m_TInfoObjeto_Iter.End();

        return pRetVal;
    }

    //- Devuelve el objeto con tal bicho, o null si no existe
    public TInfoObjeto GetObjetoConBicho(CBicho pBicho)
    {
        TInfoObjeto pRetVal = null;

        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        while (!m_TInfoObjeto_Iter.IsAtEnd && pRetVal == null)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;

            // A dragged item is reported as absent even when its entry is in the list.
            if (!pInfoObjeto.bSiendoArrastrado && ReferenceEquals(pInfoObjeto.pBicho, pBicho))
            {
                pRetVal = pInfoObjeto;
            }

            m_TInfoObjeto_Iter++;
        }
        m_TInfoObjeto_Iter.End();

        return pRetVal;
    }


    public bool CompruebaSiCabe(CBicho pBicho, ref int pCoordX, ref int pCoordY, ref bool pRotado)
    {
        // Scans row by row, top to bottom and left to right, and stops at the first free cell
        // where the item fits without displacing anyone; rotated placement is never tried, so
        // pRotado always comes back false on success.
        bool bRetVal = false; //- es el valor que devolvemos al final

        TInfoBichoEnCuadricula pInfoBicho = pBicho.GetInfoBichoEnCuadricula();

        //- primero buscamos un hueco libre normal: sin rotar	--
        for (int y = 0; y < m_InfoCuadricula.iAlto && !bRetVal; y++)
        {
            for (int x = 0; x < m_InfoCuadricula.iAncho && !bRetVal; x++)
            {
                TInfoObjeto pInfoObjeto = GetObjetoEnCoordenadasCuadricula(x, y);
                //- aquí miramos que no haya nadie encima (o sea, que esté libre)
                //- tb hacemos lo mismo si el bicho que hay en esa posición es el que queremos introducir (estaría
                //- entrando y saliendo..a él mismo :) )
                if ((pInfoObjeto == null) || ReferenceEquals(pInfoObjeto.pBicho, pBicho))
                {
                    TInfoObjeto ppObjetoQueSeQuitaria = null;

                    // A spot that fits only by removing another item is rejected here.
                    if (CompruebaSiCabeEnCoordenadas(pBicho, x, y, false, ref ppObjetoQueSeQuitaria) && ppObjetoQueSeQuitaria == null)
                    {
                        bRetVal = true;
                        pCoordX = x; pCoordY = y;   //- guardamos la posición
                        pRotado = false;            //- no lo rotamos
                    }
                }
            }
        }

        return (bRetVal);
    }

    //- mira si tal bicho cabe en la posición de la cuadricula, devolviendo true o false..
    //- además, si no cabe directamente, pero cabe tras quitar algún bicho (como mucho uno), devuelve true, pero
    //- en ppObjetoQueSeQuitaria devuelve el objeto que se quitaria
    public bool CompruebaSiCabeEnCoordenadas(CBicho pBicho, int coordx, int coordy, bool bRotado, ref TInfoObjeto ppObjetoQueSeQuitaria,
        CBicho pBichoAIgnorar = null)
    {
        // True with ppObjetoQueSeQuitaria set means the item fits only once that single item is
        // removed; false means out of bounds or two or more different items in the way.
        bool bRetVal = true;

        TInfoBichoEnCuadricula pInfoBicho = pBicho.GetInfoBichoEnCuadricula();
        if (pInfoBicho == null)
        {
            pInfoBicho = pBicho.GetInfoBichoEnCuadricula();
        }

        ppObjetoQueSeQuitaria = null;

        //- mientras que éste es el límite máximo de la dimensión del Bicho *****
        int iMaxDimX = pInfoBicho.iDimCX;
        int iMaxDimY = pInfoBicho.iDimCY;

        if (bRotado)
        {
            // Rotation swaps the footprint: a 1x3 item becomes 3x1.
            iMaxDimX = pInfoBicho.iDimCY;
            iMaxDimY = pInfoBicho.iDimCX;
        }

        // Out of bounds on the right or bottom; negative coordinates are not rejected here.
        if ((coordx + (iMaxDimX - 1) >= m_InfoCuadricula.iAncho) || (coordy + (iMaxDimY - 1) >= m_InfoCuadricula.iAlto))
        {
            bRetVal = false;
        }
        else
        {
            //- ahora comprobamos si hay algún otro bicho en el medio que no permitiera su inserción	--
            for (int y = coordy; y < coordy + iMaxDimY && bRetVal; y++)
            {
                for (int x = coordx; x < coordx + iMaxDimX && bRetVal; x++)
                {
                    TInfoObjeto pInfoObjeto = GetObjetoEnCoordenadasCuadriculaIgnorandoBicho(x, y, pBicho, pBichoAIgnorar);
                    //- aquí miramos que no haya nadie encima (o sea, que esté libre)
                    //- tb hacemos lo mismo si el bicho que hay en esa posición es el que queremos introducir (estaría
                    //- entrando y saliendo..a él mismo :) )
                    //- pBichoAIgnorar puede venir null (pues como valor por defecto)
                    if ((pInfoObjeto != null) && !ReferenceEquals(pInfoObjeto.pBicho, pBicho))
                    {
                        if (ppObjetoQueSeQuitaria != null)
                        {
                            if (!ReferenceEquals(ppObjetoQueSeQuitaria.pBicho, pInfoObjeto.pBicho))
                            {
                                // A second, different blocking item means no single removal can
                                // make room.
                                bRetVal = false; //- significa que hay más de un bicho en medio, con lo que ya no hay nada que hacer
                            }
                        }
                        else
                        {
                            ppObjetoQueSeQuitaria = pInfoObjeto; //- el peor caso en que no cabría podría ser éste
                        }
                    }
                }
            }
        }

        return (bRetVal);
    }

    //- allá donde queramos, cargamos un bicho en las coordenadas que queramos de la cuadricula ...
    //- (esta función es asumiendo que cabe el bicho seguro, por lo que no hace las comprobaciones como la anterior..)
    //- por ejemplo, cuando cargamos el archivo de salvado
    //- devuelve 1 si no se ha podido insertar en la lista
    public int InsertaEnCoordenadas(CBicho pBicho, int coordx, int coordy, bool bRotado)
    {
        // No fit or overlap check is made; callers must have placed the item legally already.
        int iRetVal = 0;

        //- así de rápido e indoloro como aquí.. :)
        TInfoObjeto newObjeto = new TInfoObjeto();
        newObjeto.coordx = coordx;
        newObjeto.coordy = coordy;
        newObjeto.pBicho = pBicho;
        newObjeto.bRotado = bRotado;

        TInfoBichoEnCuadricula pInfoBicho = pBicho.GetInfoBichoEnCuadricula();

        //- todo correcto..punk...a la lista --
        if (!m_ListaObjetos.Inserta(newObjeto))
        {
            iRetVal = 1;
        }

        return iRetVal;
    }

    public void RecolocaBicho(CBicho pBicho, int coordx, int coordy, bool bRotado)
    {
        // Moves only the first entry holding this item; an item not in the list leaves the grid
        // unchanged.
        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        bool bHaTerminado = false;

        while (!m_TInfoObjeto_Iter.IsAtEnd && !bHaTerminado)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;
            if (ReferenceEquals(pInfoObjeto.pBicho, pBicho))
            {
                pInfoObjeto.coordx = coordx;
                pInfoObjeto.coordy = coordy;
                pInfoObjeto.bRotado = bRotado;
                bHaTerminado = true;
            }

            m_TInfoObjeto_Iter++;
        }

        m_TInfoObjeto_Iter.End();
    }


    //-----------------------------------------------

    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reset before reading so fields from a previous state do not survive when the saved
            // grid has m_bOk false.
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_InfoCuadricula.Serialise(_pRW);

            // The owner and each item are written as references, so they must resolve to objects
            // restored in the same save.
            m_pBichoPropietario = _pRW.savPtr(m_pBichoPropietario);

            _pRW.SavSerialiseList(m_ListaObjetos);
        }

        return 0;
    }

    private void LiberaVars()
    {
        //- borramos los objetos de la lista
        m_TInfoObjeto_Iter.Set(m_ListaObjetos, true);
        while (!m_TInfoObjeto_Iter.IsAtEnd)
        {
            TInfoObjeto pInfoObjeto = (TInfoObjeto)m_TInfoObjeto_Iter;

            // BorraAct removes the current entry and moves the iterator on, which is why there is
            // no increment here.
            m_TInfoObjeto_Iter.BorraAct();
        }
        m_TInfoObjeto_Iter.End();
    }

    private void BorraVars()
    {
        m_pBichoPropietario = null; //- el bicho contenedor, al cual se le agrupan todos los items
        m_InfoCuadricula.iAncho = 0;
        m_InfoCuadricula.iAlto = 0;
        m_InfoCuadricula.TipoCuadricula = TipoCuadricula.Val.CUADRICULA_NULA;
    }
}
