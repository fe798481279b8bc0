/*
 * Defines a selection zone whose shape comes from the nested CPoliedro. As written, CPoliedro
 * reports four vertices at the corners of a square from (-10,-10) to (10,10) and accepts every
 * point in its contour test. Init passes 20 to the base Init, the hit test defers to CPoliedro,
 * and GetTraza shifts the square's corners to the zone's map position.
 */
using Unity.Mathematics;

public class CZonaSelPoliedro : CZonaSeleccion
{
    #region Estructura. CLASE GLOBAL, EN REALIDAD

    private class CPoliedro
    {
        public int Init(uint nVertices, uint nAristas) { return 0; }
        public void End() { }
        public uint GetNVertices() { return (4); }
        public uint GetNAristas() { return 2; }
        public bool IsEnContorno(CTransformacionMundo pTrans, TAngulo ang, TVectorI2 PosMundo, TVectorI2 PosMapaSel)
        {
            return (true);
        }
        /// <summary>
        /// Indices 0 to 3 go round the square in order; any other index gives the zero vector, and
        /// pTrans and ang are not read.
        /// </summary>
        public TVector2 GetVertexTransformado(uint nVer, CTransformacionMundo pTrans, TAngulo ang)
        {
            switch (nVer)
            {
                case 0: return new TVector2(-10, -10);
                case 1: return new TVector2(10, -10);
                case 2: return new TVector2(10, 10);
                case 3: return new TVector2(-10, 10);
            }

            return TVector2.Zero;
        }
    };

    #endregion

    #region Variables

    TAngulo m_Angulo;
    CPoliedro m_Poliedro = new CPoliedro();

    #endregion

    #region Constructor

    public CZonaSelPoliedro()
    {

    }

    #endregion

    #region Polimorfismo de CZonaSeleccion

    public override int Init(CMsb pMsb)
    {
        End();

        BorraVars();

        m_Angulo.SetZero();

        int iCantPuntos = 20;

        return Init(iCantPuntos);
    }

    /// <summary>
    /// Ends the nested CPoliedro before the base, and only while IsOk holds.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            m_Poliedro.End();

            base.End();
        }
    }

    public override int GetTipoZonaSeleccion()
    {
        return (6);
    }

    protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 PosMapaPunto, TVectorI2 PosMapaSel)
    {
        return (m_Poliedro.IsEnContorno(pTrans, m_Angulo, PosMapaPunto, PosMapaSel));
    }

    public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
    {
        int iCant = (int)m_Poliedro.GetNVertices();

        bool bOk = true;

        pPoly.Init((uint)iCant);

        // Each vertex is offset by this map position: with (100, 50), vertex 0 at (-10,-10) lands
        // at (90, 40).
        TVector2 PosMapaSel = CalcPosMapaSelFloat(pTrans);

        for (int i = 0; i < iCant; i++)
        {
            TVector2 ver = m_Poliedro.GetVertexTransformado((uint)i, pTrans, m_Angulo);

            GlobalMembers.AddVector(ref ver, ver, PosMapaSel);//Sumar la posición del origen de coordenadas

            pPoly.SetVertex((uint) i, ver);
        }

        // bOk is never changed, so the trace reports success in every case.
        return (bOk);
    }

    public override void SetAng(TAngulo ang)
    {
        m_Angulo = ang;
    }

    #endregion

    #region Variables miembro

    private void BorraVars() { }
    private void LiberaVars() { }

    #endregion

    #region utilidades privadas

    //Virtual, se rellena en las derivadas
    public override void GenerateOutline(ZoneOutlineInstance anOutline)
    {
        // Logs an error, then falls back to the base outline.
        UnityEngine.Debug.LogError("OUTLINE NOT IMPLEMENTED");

        base.GenerateOutline(anOutline);
    }

    #endregion
};
