/// <summary>
/// Picks and plays a footstep sound for a terrain type, choosing one of four variants at random.
/// Two tables, one for walking and one for running, each hold one row per terrain code from 0 to
/// 15, with four sound ids built by Base.STR2FLI. InicializaSonidosPasos should run first, because
/// it seeds the shared random generator and preloads every id in both tables through PrimSonidos.
/// PlaySonidoPasosSegunSector then reads the sector's graphic terrain type, finds the matching row
/// and plays the chosen variant at the given position.
/// </summary>
public static class RregistroSonidosPasos {

    /// <summary>
    /// Every loop in this class uses these values as the row and column counts, so each table must
    /// keep exactly 16 rows of 4 ids, or indexing goes out of range.
    /// </summary>
    private const uint VARIACIONES_SONIDO_PASOS = 4;
    private const uint TIPOS_SONIDOS_PASOS = 16;

    /// <summary>
    /// Terrain codes compared against the value the sector returns; each code also equals its row's
    /// position in both tables.
    /// </summary>
    private const int SONIDOPASOS_INDEFINIDO = -1;
    private const int SONIDOPASOS_TIERRA = 0;
    private const int SONIDOPASOS_HIERBA = 1;
    private const int SONIDOPASOS_ASFALTO = 2;
    private const int SONIDOPASOS_ADOQUINES = 3;
    private const int SONIDOPASOS_AZULEJOS = 4;
    private const int SONIDOPASOS_MADERA = 5;
    private const int SONIDOPASOS_ARENA = 6 ;
    private const int SONIDOPASOS_NIEVE = 7 ;
    private const int SONIDOPASOS_HIELO = 8 ;
    private const int SONIDOPASOS_ROCAS = 9 ;
    private const int SONIDOPASOS_ARBUSTOS = 10;
    private const int SONIDOPASOS_METAL = 11;
    private const int SONIDOPASOS_METAL_ENCHARCADO = 12;
    private const int SONIDOPASOS_ORILLA = 13;
    private const int SONIDOPASOS_AGUA_PROFUNDA = 14;
    private const int SONIDOPASOS_GRAVILLA = 15;

    /// <summary>
    /// One row: a terrain code and its four sound ids, stored in constructor argument order.
    /// </summary>
    private class TSonidoPasos {
        public int iTipoSonido;
        public uint[] uFli = new uint[VARIACIONES_SONIDO_PASOS];

        public TSonidoPasos(int aTipo, uint a1, uint a2, uint a3, uint a4) {
            iTipoSonido = aTipo;
            uFli[0] = a1;
            uFli[1] = a2;
            uFli[2] = a3;
            uFli[3] = a4;
        }
    }

    /// <summary>
    /// Shared by all calls and seeded by InicializaSonidosPasos.
    /// </summary>
    private static CRandom s_RandomSonidosPasos = new CRandom();

    /// <summary>
    /// Several terrains reuse another terrain's characters: ARENA repeats TIERRA; ADOQUINES, HIELO
    /// and ROCAS repeat ASFALTO; ARBUSTOS repeats HIERBA; and AGUA_PROFUNDA repeats ORILLA.
    /// </summary>
    private static TSonidoPasos[] s_TablaSonidosPasos = new TSonidoPasos[] {
        new TSonidoPasos(SONIDOPASOS_TIERRA, Base.STR2FLI('P','A','T','1'), Base.STR2FLI('P','A','T','2'), Base.STR2FLI('P','A','T','3'), Base.STR2FLI('P','A','T','4')), 
        new TSonidoPasos(SONIDOPASOS_HIERBA, Base.STR2FLI('P','A','H','1'), Base.STR2FLI('P','A','H','2'), Base.STR2FLI('P','A','H','3'), Base.STR2FLI('P','A','H','4')), 
        new TSonidoPasos(SONIDOPASOS_ASFALTO,Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ADOQUINES, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_AZULEJOS, Base.STR2FLI('P','A','Z','1'), Base.STR2FLI('P','A','Z','2'), Base.STR2FLI('P','A','Z','3'), Base.STR2FLI('P','A','Z','4')), 
        new TSonidoPasos(SONIDOPASOS_MADERA, Base.STR2FLI('P','A','M','1'),Base.STR2FLI('P','A','M','2'),Base.STR2FLI('P','A','M','3'),Base.STR2FLI('P','A','M','4')), 
        new TSonidoPasos(SONIDOPASOS_ARENA, Base.STR2FLI('P','A','T','1'), Base.STR2FLI('P','A','T','2'), Base.STR2FLI('P','A','T','3'), Base.STR2FLI('P','A','T','4')), 
        new TSonidoPasos(SONIDOPASOS_NIEVE, Base.STR2FLI('P','A','N','1'), Base.STR2FLI('P','A','N','2'), Base.STR2FLI('P','A','N','3'), Base.STR2FLI('P','A','N','4')), 
        new TSonidoPasos(SONIDOPASOS_HIELO, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ROCAS, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ARBUSTOS,Base.STR2FLI('P','A','H','1'), Base.STR2FLI('P','A','H','2'), Base.STR2FLI('P','A','H','3'), Base.STR2FLI('P','A','H','4')), 
        new TSonidoPasos(SONIDOPASOS_METAL, Base.STR2FLI('P','S','M','1'), Base.STR2FLI('P','S','M','2'), Base.STR2FLI('P','S','M','3'), Base.STR2FLI('P','S','M','4')), 
        new TSonidoPasos(SONIDOPASOS_METAL_ENCHARCADO, Base.STR2FLI('P','M','R','1'), Base.STR2FLI('P','M','R','2'), Base.STR2FLI('P','M','R','3'), Base.STR2FLI('P','M','R','4')), 
        new TSonidoPasos(SONIDOPASOS_ORILLA, Base.STR2FLI('P','A','A','1'), Base.STR2FLI('P','A','A','2'), Base.STR2FLI('P','A','A','3'), Base.STR2FLI('P','A','A','4')), 
        new TSonidoPasos(SONIDOPASOS_AGUA_PROFUNDA, Base.STR2FLI('P','A','A','1'), Base.STR2FLI('P','A','A','2'), Base.STR2FLI('P','A','A','3'), Base.STR2FLI('P','A','A','4')), 
        new TSonidoPasos(SONIDOPASOS_GRAVILLA, Base.STR2FLI('P','A','G','1'), Base.STR2FLI('P','A','G','2'), Base.STR2FLI('P','A','G','3'), Base.STR2FLI('P','A','G','4')), 
    };

    /// <summary>
    /// Lists the same rows as the walking table, so bCorriendo selects a different table but
    /// produces the same ids.
    /// </summary>
    private static TSonidoPasos[] s_TablaSonidosPasosCorriendo = new TSonidoPasos[] {
        new TSonidoPasos(SONIDOPASOS_TIERRA, Base.STR2FLI('P','A','T','1'), Base.STR2FLI('P','A','T','2'), Base.STR2FLI('P','A','T','3'), Base.STR2FLI('P','A','T','4')), 
        new TSonidoPasos(SONIDOPASOS_HIERBA, Base.STR2FLI('P','A','H','1'), Base.STR2FLI('P','A','H','2'), Base.STR2FLI('P','A','H','3'), Base.STR2FLI('P','A','H','4')), 
        new TSonidoPasos(SONIDOPASOS_ASFALTO, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ADOQUINES, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_AZULEJOS, Base.STR2FLI('P','A','Z','1'), Base.STR2FLI('P','A','Z','2'), Base.STR2FLI('P','A','Z','3'), Base.STR2FLI('P','A','Z','4')), 
        new TSonidoPasos(SONIDOPASOS_MADERA, Base.STR2FLI('P','A','M','1'), Base.STR2FLI('P','A','M','2'), Base.STR2FLI('P','A','M','3'), Base.STR2FLI('P','A','M','4')), 
        new TSonidoPasos(SONIDOPASOS_ARENA, Base.STR2FLI('P','A','T','1'), Base.STR2FLI('P','A','T','2'), Base.STR2FLI('P','A','T','3'), Base.STR2FLI('P','A','T','4')), 
        new TSonidoPasos(SONIDOPASOS_NIEVE, Base.STR2FLI('P','A','N','1'), Base.STR2FLI('P','A','N','2'), Base.STR2FLI('P','A','N','3'), Base.STR2FLI('P','A','N','4')), 
        new TSonidoPasos(SONIDOPASOS_HIELO, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ROCAS, Base.STR2FLI('P','S','F','1'), Base.STR2FLI('P','S','F','2'), Base.STR2FLI('P','S','F','3'), Base.STR2FLI('P','S','F','4')), 
        new TSonidoPasos(SONIDOPASOS_ARBUSTOS, Base.STR2FLI('P','A','H','1'), Base.STR2FLI('P','A','H','2'), Base.STR2FLI('P','A','H','3'), Base.STR2FLI('P','A','H','4')), 
        new TSonidoPasos(SONIDOPASOS_METAL, Base.STR2FLI('P','S','M','1'), Base.STR2FLI('P','S','M','2'), Base.STR2FLI('P','S','M','3'), Base.STR2FLI('P','S','M','4')), 
        new TSonidoPasos(SONIDOPASOS_METAL_ENCHARCADO, Base.STR2FLI('P','M','R','1'), Base.STR2FLI('P','M','R','2'), Base.STR2FLI('P','M','R','3'), Base.STR2FLI('P','M','R','4')), 
        new TSonidoPasos(SONIDOPASOS_ORILLA, Base.STR2FLI('P','A','A','1'), Base.STR2FLI('P','A','A','2'), Base.STR2FLI('P','A','A','3'), Base.STR2FLI('P','A','A','4')), 
        new TSonidoPasos(SONIDOPASOS_AGUA_PROFUNDA, Base.STR2FLI('P','A','A','1'), Base.STR2FLI('P','A','A','2'), Base.STR2FLI('P','A','A','3'), Base.STR2FLI('P','A','A','4')), 
        new TSonidoPasos(SONIDOPASOS_GRAVILLA, Base.STR2FLI('P','A','G','1'), Base.STR2FLI('P','A','G','2'), Base.STR2FLI('P','A','G','3'), Base.STR2FLI('P','A','G','4')), 
    };

    /// <summary>
    /// Issues 16 x 4 x 2 = 128 preload calls, including repeats from the shared rows and from the
    /// identical running table.
    /// </summary>
    public static void InicializaSonidosPasos() {
        s_RandomSonidosPasos.Init("SONIDO_PASOS");
        for (int i=0; (i<TIPOS_SONIDOS_PASOS); ++i) {
            for (int j=0; (j<VARIACIONES_SONIDO_PASOS); ++j) {
                PrimSonidos.PreloadSonido(s_TablaSonidosPasos[i].uFli[j]);
                PrimSonidos.PreloadSonido(s_TablaSonidosPasosCorriendo[i].uFli[j]);
            }
        }
    }

    public static void PlaySonidoPasosSegunSector(TVector3 vPos, TSector pSector, bool bCorriendo, float fVol) {
      // Called with 3 and 0; the result is used as the column into the four-id rows, so it must
      // stay below 4.
      uint l_uNumVariacion = s_RandomSonidosPasos.GetRandUnsigned(VARIACIONES_SONIDO_PASOS-1, 0);
      int l_iTipoSonidoPasos = SONIDOPASOS_INDEFINIDO;
      
      // The terrain code comes straight from the sector; a value outside 0..15 matches no row, and
      // nothing plays.
      l_iTipoSonidoPasos = (int)(pSector.GetTipoTerrenoGrafico());
    
      // Scans every row instead of indexing by code; since each code appears once per table, at
      // most one sound plays per call.
      for (int i=0; (i<TIPOS_SONIDOS_PASOS); ++i) {
        if (bCorriendo) {
          if (s_TablaSonidosPasosCorriendo[i].iTipoSonido == l_iTipoSonidoPasos) {
            // Plays at vPos within the sector's scenario index, at volume fVol.
            PrimSonidos.PlaySonidoFisicoPos(s_TablaSonidosPasosCorriendo[i].uFli[l_uNumVariacion], vPos, pSector.GetIndiceEscenario(), null, fVol);
          }
        } else {
          if (s_TablaSonidosPasos[i].iTipoSonido == l_iTipoSonidoPasos) {
            PrimSonidos.PlaySonidoFisicoPos(s_TablaSonidosPasos[i].uFli[l_uNumVariacion], vPos, pSector.GetIndiceEscenario(), null, fVol);
          }
        }
      }      
    }
}
