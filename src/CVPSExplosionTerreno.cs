using System;
using System.Globalization;
using UnityEngine;

// Este objeto se crea en las posiciones del terreno que se va a destruir en una
// explosión.  Tiene un "dinámico" cilíndrico para ser visible antes que su gráfico.
public class CVPSExplosionTerreno : CVisualParticleSystem
{
    // Num frames de la secuencia.
    protected uint m_uNumFrames;
    // Indice del sprite del primer frame.
    protected uint m_uFrameStart;
    // Posición de la explosión
    protected TVector3 m_vPos;
    // Dinamico de la explosion
    protected CVisualDinamico m_pBombazo;

    public CVPSExplosionTerreno()
    {
    }

    /// <summary>
    /// Returns 1 when no frames named &lt;pszTerreno&gt;01, 02 and so on exist. Frames are assumed
    /// to have consecutive bitmap indices starting at frame 01.
    /// </summary>
    public int Init(CEscenarioMundoVisual pEmv, TVector3 vPos, string pszTerreno, float fRadio, uint uFlags = 1)
    {
        End();

        m_uNumFrames = 0;
        m_uFrameStart = 0;

        bool bFin = false;

        // Counts up to 29 frames and stops at the first missing name, so gaps cut the sequence
        // short.
        for (uint uSpr = 1; !bFin && uSpr < 30; ++uSpr)
        {
            string psz = String.Format(CultureInfo.InvariantCulture, "{0}{1:D2}", pszTerreno, uSpr);

            uint uIndex = Globals.g_RecursosEfectosEspeciales.GetBitmapIndex(psz);

            if (uIndex == 0xffffffff)
            {
                bFin = true;
            }
            else
            {
                if (uSpr == 1)
                {
                    m_uFrameStart = uIndex;
                }

                m_uNumFrames++;
            }
        }

        if (m_uNumFrames == 0)
        {
            return 1;
        }

        Init(pEmv);
        // Each frame lasts two cycles: 5 frames give m_time = 10.
        m_time = (m_uNumFrames << 1);

        m_vPos = vPos;

        // Ahora el bombazo dinamico.
        m_pBombazo = m_pEmv.CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);

        if (m_pBombazo != null)
        {
            m_pBombazo.SetPos(m_vPos);
            // El volumen base es cuadrado, en este caso. Lado = radio
            m_pBombazo.GetVolume().InitCylinder(fRadio, fRadio);
            // El gráfico inicial, el propio bombazo...
            CVisualGraficoSprite pGraf = new CVisualGraficoSprite("");

            if (pGraf != null)
            {
                pGraf.Init();
            }
            // grafico (bombazo)
            m_pBombazo.SetNumVisualesGraficos(1);
            m_pBombazo.SetVisualGrafico(pGraf, 0);
        }

        return 0;
    }

    public override void End()
    {
        // Si Init pone bien todos los atributos, entonces cuando IsOk = Init = false
        // no hay que hacer nada.
        if (IsOk())
        {

            m_pEmv.BorrarVisualDinamico(m_pBombazo);
            m_pBombazo = null;

            base.End();
        }
    }

    public override void Run()
    {

        if (!IsOk())
        {
            return;
        }

        // It finishes at 1, not 0, so End runs before the base decrement could reach zero.
        if (m_time == 1)
        {
            End();
        }
        else if (m_pBombazo != null)
        {
            // Gráfico de visual dinámico del bombazo
            CVisualGraficoSprite pGraf = (CVisualGraficoSprite)m_pBombazo.GetVisualGrafico(0);
            if (pGraf != null)
            {
                // Frame offset is frames minus half the time: with 5 frames and time 10 the offset
                // is 0, and with time 2 it is 4.
                pGraf.SetFrameData(Globals.g_RecursosEfectosEspeciales.GetBitmap(m_uFrameStart +
                                                                                    (m_uNumFrames - (m_time >> 1))), 0u);
            }
            else
            {
                m_pEmv.BorrarVisualDinamico(m_pBombazo);
                m_pBombazo = null;
            }
        }

        base.Run();
    }
};
