/*
 * Maps animation file names to appearance descriptors and back, using three static tables of name
 * and descriptor pairs: _Desarmados, _Aleman and _Aliado, each closed by a row with an empty name
 * that every search stops at. Name lookups (AniIdentif_GetDesc and AniIdentif_GetStringUniforme,
 * which is built on it) scan _Aleman and then _Aliado and copy the first matching row's descriptor
 * into the caller's object. AniIdentif_GetFliTooltip also looks up by name, but scans _Desarmados
 * first. AniIdentif_GetAni goes the other way: the weapon and side code pick one table, and the
 * first row whose compared fields match supplies the name, so row order decides which of several
 * equal descriptors wins. Callers can reset a descriptor with AniIdentif_InvalidaDesc or swap its
 * weapon with AniIdentif_SetDescArma before asking for an animation again.
 */
using TDescAparienciaPC = TDescApariencia;

/// <summary>
/// Has no instance state. Every member is static and works on the three private tables below, which
/// static field initialization builds before any lookup reads them.
/// </summary>
public class IdentificacionAni
    {
        /// <summary>
        /// One table row, pairing an animation file name with the appearance descriptor it stands
        /// for. A row whose name is the empty string ends its table: every loop in this class stops
        /// there, so each table must end with such a row and no real row may have an empty name.
        /// </summary>
        private class TCorrespondenciaAparienciaAni
        {
            /// <summary>
            /// This is the key for name lookups and the result of descriptor lookups. It must not
            /// be null, because every search reads its Length before comparing; the empty string
            /// marks the end of a table.
            /// </summary>
            public string pszAniName;
            /// <summary>
            /// Each row allocates its own descriptor object, so no two rows share one. Name lookups
            /// pass this object to CopyFrom on the caller's descriptor; they never hand out the
            /// row's reference.
            /// </summary>
            public TDescAparienciaPC DescApariencia = new TDescAparienciaPC();   // Informacion hecha publica para poder calcular la tabla de apariencias del jugador

            /// <summary>
            /// Arguments are stored in order: weapon, side code, uniform, then bEsDeNieve, bEsJapo,
            /// bEsGestapo and bEsIgnifugo, then RangoTraje and the tooltip code.
            /// AniIdentif_ComparaDescs checks the flags in a different order, so count positions
            /// against this signature when adding rows. RangoTraje and FliToolTip are stored but
            /// not compared, so rows that differ only in those two count as equal for
            /// AniIdentif_GetAni.
            /// </summary>
            public TCorrespondenciaAparienciaAni(string aName, IdArma.Val aArm, uint aTipo, TTiposUniformeCorrespondiente aUni, bool aNie, bool aJap, bool aGes, bool aIgn, int aRang, uint aTip)
            {
                pszAniName = aName;

                // The weapon decides which table AniIdentif_GetAni searches. ARMA_NULO sends a
                // lookup to _Desarmados whatever the side code; every _Desarmados row carries
                // ARMA_NULO.
                DescApariencia.IdArma = aArm;
                // uTipoBando is 1 on every _Aleman row and 0 on every _Aliado row. _Desarmados
                // mixes both values, so the side code still separates unarmed rows when matching.
                DescApariencia.uTipoBando = aTipo;
                DescApariencia.uTipoUniforme = aUni;
                DescApariencia.bEsDeNieve = aNie;
                DescApariencia.bEsJapo = aJap;
                DescApariencia.bEsGestapo = aGes;
                DescApariencia.bEsIgnifugo = aIgn;
                // RangoTraje takes values 0 to 3 across the tables. Name lookups copy it, but
                // descriptor matching ignores it.
                DescApariencia.RangoTraje = aRang;

                // FliToolTip is built by Base.STR2FLI from four characters. It is the value
                // AniIdentif_GetFliTooltip returns and takes no part in descriptor matching.
                DescApariencia.FliToolTip = aTip;
            }
        };

        //Solo para desarmados, que no hay direccion
        private static TCorrespondenciaAparienciaAni[] s_aTablaCorrespondenciasAparienciaAni_Desarmados = new TCorrespondenciaAparienciaAni[]
        {
            new TCorrespondenciaAparienciaAni("alecabo.ani"	 				, IdArma.Val.ARMA_NULO	    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO			, false, false, false, false, 2, Base.STR2FLI('R','C','A','B')),

            new TCorrespondenciaAparienciaAni("AlePistDelgado.ani"			, IdArma.Val.ARMA_NULO		    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO	, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo2.ani"	 		, IdArma.Val.ARMA_NULO	    		, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo3.ani"	 		, IdArma.Val.ARMA_NULO	    		, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO	, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo1.ani"			, IdArma.Val.ARMA_NULO		    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFus.ani"                  , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_FUSILERO     , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleIceP.ani"                 , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_CABO_NIEVE   , true,  false, false, false, 2, Base.STR2FLI('R','C','A','B')),
            new TCorrespondenciaAparienciaAni("aleofi.ani"					, IdArma.Val.ARMA_NULO		    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL		, false, false, false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("japomoch.ani" 	    	    , IdArma.Val.ARMA_NULO	            , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("japo.ani" 				    , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("OfiJapo.ani" 			    , IdArma.Val.ARMA_NULO			    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, true , false, false, 3, Base.STR2FLI('R','O','F','I')),

            new TCorrespondenciaAparienciaAni("ali3.ani"                    , IdArma.Val.ARMA_NULO              , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('C','C','H','U')), 
            new TCorrespondenciaAparienciaAni("ali1.ani" 				    , IdArma.Val.ARMA_NULO	            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("ali2.ani" 					, IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('C','C','H','U')), 
			new TCorrespondenciaAparienciaAni("Ryan.ani" 				    , IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('R','Y','A','N')),

			new TCorrespondenciaAparienciaAni("Misionero.ani" 				, IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("Torturador.ani" 				, IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleMecanico.ani" 	    	, IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleJaimito.ani" 	    	    , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleMarinero.ani" 	    	, IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MARINERO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleAlmirante.ani" 	    	, IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_ALMIRANTE	, false, false, false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("JapoPiloto.ani" 	    	    , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_PILOTO_JAPO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoMarinero.ani"    	    , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_MARINERO, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoInfMar.ani"	 	        , IdArma.Val.ARMA_NULO	    	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_INFANTE , false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleCaboNoche.ani" 	        , IdArma.Val.ARMA_NULO	    	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO			, false, false, false, false, 2, Base.STR2FLI('R','C','A','B')),
			new TCorrespondenciaAparienciaAni("JapoAlmirante.ani"			, IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_ALMIRANTE, false, true , false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("MecanicoJapo.ani"	        , IdArma.Val.ARMA_NULO	    	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO_JAPO, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AlePistLinternero.ani"	    , IdArma.Val.ARMA_NULO	    	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO	, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AlePistFranco.ani"	        , IdArma.Val.ARMA_NULO	    		, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO	, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleMetSanitario.ani"         , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_SANITARIO    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AlePisSanitario.ani"         , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_SANITARIO    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFusSanitario.ani"         , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_SANITARIO    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("OficialSS.ani"	            , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_SS	, false, false, true , false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("PatrulleroSS.ani"	        , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_SOLDADO_SS	, false, false, true , false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("Gurka.ani"	                , IdArma.Val.ARMA_NULO		        , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, false, false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("JapoTorturador.ani"	        , IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, true , false, false, 0, Base.STR2FLI('J','A','T','O')),
			new TCorrespondenciaAparienciaAni("Lama.ani"	                , IdArma.Val.ARMA_NULO		        , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, true , false, false, 0, Base.STR2FLI('L','A','M','A')),
            new TCorrespondenciaAparienciaAni("ofihielo.ani"                , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_NIEVE, true , false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("JapoGranadero.ani"           , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO    , false, true , false, false, 1, Base.STR2FLI('R','G','R','A')),
            new TCorrespondenciaAparienciaAni("MandatarioJapo.ani"          , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, true , false, false, 3, Base.STR2FLI('M','A','T','I')), 
            new TCorrespondenciaAparienciaAni("CoronelCachas.ani"           , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("Coronel.ani"                 , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("CoronelDelgado.ani"          , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("CurritoJapo.ani"             , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_JAPO_CURRITO , false, true , false, false, 1, Base.STR2FLI('R','S','O','L')), 
            new TCorrespondenciaAparienciaAni("Sacerdote.ani"               , IdArma.Val.ARMA_NULO              , 0,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 1, Base.STR2FLI('M','I','S','I')), //Fraile rojo 
            new TCorrespondenciaAparienciaAni("LamaDelgado.ani"             , IdArma.Val.ARMA_NULO              , 0,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 0, Base.STR2FLI('C','I','V','I')), 
            new TCorrespondenciaAparienciaAni("MecanicoAzul.ani"            , IdArma.Val.ARMA_NULO              , 0,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 0, Base.STR2FLI('C','C','H','U')), 
            new TCorrespondenciaAparienciaAni(""                            , IdArma.Val.ARMA_NULO              , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO      , false, false, false, false, 0, Base.STR2FLI('R','S','O','L'))
        };

        //Alemanes, que hay direcion
        private static TCorrespondenciaAparienciaAni[] s_aTablaCorrespondenciasAparienciaAni_Aleman = new TCorrespondenciaAparienciaAni[]
        {
            new TCorrespondenciaAparienciaAni("alecabo.ani"	 				, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO				, false, false, false,false, 2, Base.STR2FLI('R','C','A','B')),
            new TCorrespondenciaAparienciaAni("torturador.ani"	 			, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO				, false, false, false,false, 2, Base.STR2FLI('R','C','A','B')),

            new TCorrespondenciaAparienciaAni("AleFusDelgado.ani"	 		, IdArma.Val.ARMA_ALEMAN_FUSIL	    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistDelgado.ani"	     	, IdArma.Val.ARMA_ALEMAN_PISTOLA	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFusGordo2.ani"		    , IdArma.Val.ARMA_ALEMAN_FUSIL			, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo2.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFusGordo3.ani"			, IdArma.Val.ARMA_ALEMAN_FUSIL			, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo3.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFusGordo1.ani"			, IdArma.Val.ARMA_ALEMAN_FUSIL			, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistGordo1.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("alemet.ani"				    , IdArma.Val.ARMA_ALEMAN_Z				, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO  	   	, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFus.ani"					, IdArma.Val.ARMA_ALEMAN_FUSIL		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO		    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AlePistDelgado.ani"			, IdArma.Val.ARMA_ALEMAN_FUSIL		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO		    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleFrancot.ani"				, IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO    , 1,	TTiposUniformeCorrespondiente.UNIFORME_FRANCOTIRADOR    , false, false, false, false, 1, Base.STR2FLI('R','F','R','A')),
            new TCorrespondenciaAparienciaAni("FrancotHielo.ani"			, IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO    , 1,	TTiposUniformeCorrespondiente.UNIFORME_FRANCOTIRADOR_NIEVE, true, false, false, false, 1, Base.STR2FLI('R','F','R','A')),
            new TCorrespondenciaAparienciaAni("AlePistFranco.ani"	        , IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_FRANCOTIRADOR    , false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleIceF.ani"	                , IdArma.Val.ARMA_ALEMAN_FUSIL		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO_NIEVE	, true , false, false, false, 1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("AleIceP.ani"	                , IdArma.Val.ARMA_ALEMAN_PISTOLA    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO_NIEVE		, true , false, false, false, 2, Base.STR2FLI('R','C','A','B')),
			new TCorrespondenciaAparienciaAni("AleIceZ.ani"	            	, IdArma.Val.ARMA_ALEMAN_Z    			, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO_NIEVE	, true , false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("aleofi.ani"					, IdArma.Val.ARMA_ALEMAN_PISTOLA	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL			, false, false, false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("JapoMochfus.ani"		        , IdArma.Val.ARMA_ALEMAN_FUSIL		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO		, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("japomoch.ani" 		         	, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO		, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("japofus.ani"		             	, IdArma.Val.ARMA_ALEMAN_FUSIL			, 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO		, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("japo.ani" 						, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO		, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("OfiJapo.ani" 					, IdArma.Val.ARMA_ALEMAN_PISTOLA	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_JAPO		, false, true, false, false, 3, Base.STR2FLI('R','O','F','I')),

			new TCorrespondenciaAparienciaAni("Torturador.ani"               , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO  , false, false, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleMecanico.ani" 	    	 	, IdArma.Val.ARMA_NULO	    	        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO			, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleJaimito.ani" 	    	 	, IdArma.Val.ARMA_NULO	    	        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO			, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleMarinero.ani" 	    	 	, IdArma.Val.ARMA_NULO	    	        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MARINERO			, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleAlmirante.ani" 	    	 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_ALMIRANTE		, false, false, false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("JapoPiloto.ani" 	    		 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_PILOTO_JAPO		, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoMarinero.ani"    	 	 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_MARINERO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoInfMar.ani"	 	     	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_INFANTE		, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleCaboNoche.ani" 	     	 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_CABO				, false, false, false, false, 2, Base.STR2FLI('R','C','A','B')),
			new TCorrespondenciaAparienciaAni("JapoAlmirante.ani"			 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_ALMIRANTE	, false, true , false, false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("AlePistLinternero.ani"    		, IdArma.Val.ARMA_ALEMAN_PISTOLA    	, 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoBuzo.ani"              	, IdArma.Val.ARMA_ALEMAN_ARPON		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		, false, true, false, false, 0, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoCanionero.ani"         	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_CANIONERO	, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
            new TCorrespondenciaAparienciaAni("JapoVigia.ani"               , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,    TTiposUniformeCorrespondiente.UNIFORME_VIGIA_JAPO       , false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("CarceleroKwai.ani" 		 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_CARCELERO_JAPO	, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("CarceleroAle.ani" 		 	 	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoIgnifugo.ani" 			, IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_IGNIFUGO	, false, true, false, true,   1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoCasco.ani" 				, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_CASCO 		, false, true, false, false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleGra.ani" 				   	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_GRANADERO		, false, false, false,false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AliAleGra.ani" 				, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false,  1, Base.STR2FLI('R','G','R','A')),
			new TCorrespondenciaAparienciaAni("AleMetSanitario.ani" 		, IdArma.Val.ARMA_ALEMAN_Z              , 1,	TTiposUniformeCorrespondiente.UNIFORME_SANITARIO		, false, false, false,false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AlePisSanitario.ani" 		, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_SANITARIO		, false, false, false,false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("AleFusSanitario.ani" 		, IdArma.Val.ARMA_ALEMAN_FUSIL          , 1,	TTiposUniformeCorrespondiente.UNIFORME_SANITARIO		, false, false, false,false,  1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("Desnudo.ani" 				, IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false,  0, Base.STR2FLI('R','S','O','L')),

			new TCorrespondenciaAparienciaAni("DesnudoJapo.ani" 		    , IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("EnBolas.ani" 			    , IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false,  0, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("EnBolasJapo.ani" 		    , IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('R','S','O','L')),

			new TCorrespondenciaAparienciaAni("OficialSS.ani"			    , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_SS		, false, false, true , false, 3, Base.STR2FLI('R','O','F','I')),
			new TCorrespondenciaAparienciaAni("PatrulleroSS.ani"		     	, IdArma.Val.ARMA_ALEMAN_Z        	    , 1,	TTiposUniformeCorrespondiente.UNIFORME_SOLDADO_SS		, false, false, true , false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("CarceleroJapo.ani"		     	, IdArma.Val.ARMA_NULO        	        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_CANIONERO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("MecanicoJapo.ani"		     	, IdArma.Val.ARMA_NULO        	        , 1,	TTiposUniformeCorrespondiente.UNIFORME_MECANICO_JAPO	, false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoFranco.ani"		     		, IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO	, 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_FRANCO      , false, true , false, false, 1, Base.STR2FLI('R','S','O','L')),
			new TCorrespondenciaAparienciaAni("JapoTorturador.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA		, 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('J','A','T','O')),
			new TCorrespondenciaAparienciaAni("ofihielo.ani"			    , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_NIEVE	, true , false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("JapoGranadero.ani"		     	, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO	    , false, true , false, false, 1, Base.STR2FLI('R','G','R','A')),
            new TCorrespondenciaAparienciaAni("MandatarioJapo.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO		    , false, true , false, false, 3, Base.STR2FLI('M','A','T','I')), 
            new TCorrespondenciaAparienciaAni("CoronelCachas.ani"		    , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_CORONEL		    , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("Coronel.ani"	                , IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_CORONEL		    , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("CoronelDelgado.ani"			, IdArma.Val.ARMA_ALEMAN_PISTOLA        , 1,	TTiposUniformeCorrespondiente.UNIFORME_CORONEL		    , false, false, false, false, 3, Base.STR2FLI('R','O','F','I')), 
            new TCorrespondenciaAparienciaAni("CurritoJapo.ani"		        , IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_JAPO_CURRITO	    , false, true,  false, false, 1, Base.STR2FLI('R','S','O','L')), 
            new TCorrespondenciaAparienciaAni("Oficinista.ani"				, IdArma.Val.ARMA_NULO        		    , 1,	TTiposUniformeCorrespondiente.UNIFORME_OFICINISTA		, false, false, false, false, 1, Base.STR2FLI('R','S','O','L')), 
            new TCorrespondenciaAparienciaAni("", IdArma.Val.ARMA_NULO              , 1,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO	, false, false, false, false,  0, Base.STR2FLI('R','S','O','L'))
        };

        //Aliados, que hay direcion
        private static TCorrespondenciaAparienciaAni[] s_aTablaCorrespondenciasAparienciaAni_Aliado = new TCorrespondenciaAparienciaAni[]
        {
            new TCorrespondenciaAparienciaAni("AliFus3.ani"					, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
            new TCorrespondenciaAparienciaAni("ali3.ani"	                , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO	    , false, false, false,false, 1, Base.STR2FLI('C','C','H','U')), 
			new TCorrespondenciaAparienciaAni("AliFus1.ani"					, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("AliBazokero.ani"				, IdArma.Val.ARMA_ALIADO_BAZOOKA		, 0,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('C','C','H','B')),
            new TCorrespondenciaAparienciaAni("ali1.ani" 	                , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("AliFus2.ani"	                , IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_FUSILERO			, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("ali2.ani" 	                , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("Ryan.ani" 	                , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('R','Y','A','N')),
			new TCorrespondenciaAparienciaAni("Natasha_Chungo.ani" 			, IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO    , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("Misionero.ani" 				, IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("AmSub1.ani" 				    , IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','M','A','R')),
			new TCorrespondenciaAparienciaAni("AmSub2.ani" 				    , IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','M','A','R')),
			new TCorrespondenciaAparienciaAni("AmSub3.ani" 				    , IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','M','A','R')),
			new TCorrespondenciaAparienciaAni("AmSubOfi.ani" 				, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','M','A','O')),
			new TCorrespondenciaAparienciaAni("AmSubCap.ani" 				, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','M','A','C')),
			new TCorrespondenciaAparienciaAni("PresoGuinnes.ani" 			, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('G','N','E','S')),
			new TCorrespondenciaAparienciaAni("PresoRaso.ani" 				, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','D','I','S')),
			new TCorrespondenciaAparienciaAni("PresoHerido1.ani" 	    	, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','D','I','S')),
			new TCorrespondenciaAparienciaAni("PresoHerido2.ani" 	    	, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','D','I','S')),
			new TCorrespondenciaAparienciaAni("PresoDescamisado.ani"      	, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','D','I','S')),
			new TCorrespondenciaAparienciaAni("AliGra.ani"				    , IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO, 0,	TTiposUniformeCorrespondiente.UNIFORME_METRALLERO		, false, false, false,false, 1, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni("PilotoAli.ani"			    , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','P','I','L')),
			new TCorrespondenciaAparienciaAni("Gurka.ani"				    , IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false,false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaBolsa.ani"	    		, IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaGorro.ani"	    		, IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaGorroBolsa.ani"	    	, IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
            new TCorrespondenciaAparienciaAni("GurkaHerido.ani"	    		, IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA  , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaF.ani"			        , IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaBolsaF.ani"	    		, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaGorroF.ani"	    		, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaGorroBolsaF.ani"    	, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaHeridoF.ani"    		, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("GurkaSinMangasF.ani"    		, IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL	, 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('G','R','K','A')),
			new TCorrespondenciaAparienciaAni("Lama.ani"	                , IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('L','A','M','A')),
			new TCorrespondenciaAparienciaAni("JapoDelantal.ani"            , IdArma.Val.ARMA_NULO                  , 0,    TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, true , false, false, 0, Base.STR2FLI('C','O','A','L')),
			new TCorrespondenciaAparienciaAni("PresoAme.ani"      			, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','R','A','L')),
			new TCorrespondenciaAparienciaAni("PresoIngles.ani"	    		, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','R','A','L')),
			new TCorrespondenciaAparienciaAni("PresoFrances.ani"	    	, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','R','A','L')),
			new TCorrespondenciaAparienciaAni("PresoHolandes.ani" 			, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('P','R','A','L')),
			new TCorrespondenciaAparienciaAni("MecanicoAzul.ani" 			, IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','C','H','U')),
			new TCorrespondenciaAparienciaAni(""	                        , IdArma.Val.ARMA_NULO		            , 0,	TTiposUniformeCorrespondiente.UNIFORME_NINGUNO			, false, false, false,false, 0, Base.STR2FLI('C','C','H','U'))
        };

        /// <summary>
        /// Every member is static, so an instance of this class carries no data.
        /// </summary>
        public IdentificacionAni()
        {
        }

        /// <summary>
        /// Puts a descriptor into a state that no row holds: weapon ARMA_NULO and side code 2,
        /// whereas every row uses side 0 or 1. Only these two fields are written; the uniform,
        /// flags, rank and tooltip keep whatever they held before.
        /// </summary>
        public static void AniIdentif_InvalidaDesc(TDescApariencia pDescApariencia)
        {
            pDescApariencia.IdArma = IdArma.Val.ARMA_NULO;
            // Side 2 makes the descriptor map to no animation. Because the weapon is ARMA_NULO,
            // AniIdentif_GetAni searches _Desarmados, but AniIdentif_ComparaDescs needs equal side
            // codes and the bazooka rule needs a bazooka weapon, so no row matches and the result
            // is null.
            pDescApariencia.uTipoBando = 2;
        }

        /// <summary>
        /// Changes only the weapon and leaves the side, uniform and flags as they were. A following
        /// AniIdentif_GetAni can therefore look up the same figure holding another weapon. Setting
        /// ARMA_NULO moves that lookup to _Desarmados; any other weapon moves it to the armed table
        /// chosen by the side code.
        /// </summary>
        public static void AniIdentif_SetDescArma(TDescApariencia pDescApariencia, IdArma.Val IdArma)
        {
            // Nothing else in the descriptor is checked or adjusted, so a weapon that no row pairs
            // with the current side, uniform and flags makes the next AniIdentif_GetAni return
            // null.
            pDescApariencia.IdArma = IdArma;
        }

        /// <summary>
        /// Decides whether two descriptors match by comparing seven fields: weapon, side code,
        /// uniform, bEsDeNieve, bEsJapo, bEsIgnifugo and bEsGestapo. RangoTraje and FliToolTip are
        /// ignored, and any single differing field gives false. AniIdentif_GetAniDeTabla calls it
        /// with the query as A and the row as B. A null argument throws NullReferenceException on
        /// the first field read.
        /// </summary>
        public static bool AniIdentif_ComparaDescs(TDescApariencia pDescAparienciaA, TDescApariencia pDescAparienciaB)
        {
            // && stops at the first differing field. The tests are independent equalities, so
            // their order does not change the result.
            if (
                    (pDescAparienciaA.IdArma == pDescAparienciaB.IdArma) &&
                    (pDescAparienciaA.uTipoBando == pDescAparienciaB.uTipoBando) &&
                    (pDescAparienciaA.uTipoUniforme == pDescAparienciaB.uTipoUniforme) &&
                    (pDescAparienciaA.bEsDeNieve == pDescAparienciaB.bEsDeNieve) &&
                    (pDescAparienciaA.bEsJapo == pDescAparienciaB.bEsJapo) &&
                    (pDescAparienciaA.bEsIgnifugo == pDescAparienciaB.bEsIgnifugo) &&
                    (pDescAparienciaA.bEsGestapo == pDescAparienciaB.bEsGestapo)
               )
            {
                return (true);
            }
            else
            {
                return (false);
            }
        }

        /// <summary>
        /// Finds the animation for a descriptor, or null. The weapon is checked first: ARMA_NULO
        /// always uses _Desarmados; any other weapon uses _Aliado for side 0 and _Aleman for side
        /// 1; any other side code gives null without searching. Within the chosen table the first
        /// matching row wins. Example: weapon ARMA_ALEMAN_Z, side 1, UNIFORME_METRALLERO and all
        /// flags false selects _Aleman and returns "alemet.ani", because no earlier row carries
        /// that weapon.
        /// </summary>
        public static string AniIdentif_GetAni(TDescApariencia pDescApariencia)
        {
            // null is the not-found result. It comes back unchanged when the side code is neither
            // 0 nor 1.
            string pszAniName = null;

            // Unarmed descriptors are routed before the side code is read, so side 0 and side 1
            // unarmed figures share _Desarmados. ARMA_NULO rows inside _Aleman or _Aliado, such as
            // "AleMecanico.ani" or "AmSub1.ani", are therefore reached only by name lookups, never
            // from here.
            if (pDescApariencia.IdArma == IdArma.Val.ARMA_NULO)
            {
                pszAniName = AniIdentif_GetAniDeTabla(pDescApariencia, s_aTablaCorrespondenciasAparienciaAni_Desarmados);
            }
            else
            {
                // Only 0 and 1 have cases. Side 2, which AniIdentif_InvalidaDesc sets, matches no
                // case and leaves the result null.
                switch (pDescApariencia.uTipoBando)
                {
                    case 0:
                        // Order decides among equal descriptors. Weapon ARMA_ALIADOSCRIPT_PISTOLA,
                        // side 0, UNIFORME_METRALLERO and all flags false matches "ali3.ani",
                        // "ali1.ani" and "ali2.ani". "ali3.ani" comes first, so the other two are
                        // never returned for that descriptor.
                        pszAniName = AniIdentif_GetAniDeTabla(pDescApariencia, s_aTablaCorrespondenciasAparienciaAni_Aliado);
                        break;

                    // A side 1 descriptor with weapon ARMA_ALIADO_BAZOOKA also ends up here. No
                    // _Aleman row carries that weapon, so the bazooka rule in
                    // AniIdentif_GetAniDeTabla finds nothing and the result is null.
                    case 1:
                        // Example: weapon ARMA_ALEMAN_FUSIL, side 1, UNIFORME_FUSILERO and all
                        // flags false matches "AleFusGordo2.ani" before "AleFusGordo1.ani",
                        // "AleFus.ani" and the second "AlePistDelgado.ani" row. That row is always
                        // the answer for this descriptor.
                        pszAniName = AniIdentif_GetAniDeTabla(pDescApariencia, s_aTablaCorrespondenciasAparienciaAni_Aleman);
                        break;
                }
            }

            // Callers must handle null. It comes back for an unknown side code and for any
            // descriptor that no row in the chosen table matches.
            return (pszAniName);
        }

        /// <summary>
        /// Fills pDescApariencia from the row named pszAniName and reports whether such a row
        /// exists. The descriptor is reset first; then _Aleman is searched and, only on a miss,
        /// _Aliado. _Desarmados is not searched here, so a name found only there, such as
        /// "Sacerdote.ani", returns false.
        /// </summary>
        public static bool AniIdentif_GetDesc(TDescAparienciaPC pDescApariencia, string pszAniName)
        {
            // Stays false until one of the table searches reports a match; it is both the loop
            // guard between tables and the return value.
            bool bEncontrado = false;

            // Resetting first means a failed search leaves weapon ARMA_NULO and side 2 in place of
            // the caller's old values, so the descriptor then maps back to no animation. The other
            // fields keep their previous contents.
            AniIdentif_InvalidaDesc(pDescApariencia);

            if (!bEncontrado)
            {
                // A round trip need not give back the same name. "AleFus.ani" fills weapon
                // ARMA_ALEMAN_FUSIL, side 1, UNIFORME_FUSILERO with flags false, and
                // AniIdentif_GetAni on that descriptor returns "AleFusGordo2.ani", the earlier row
                // with equal compared fields.
                bEncontrado = AniIdentif_GetDescDeTabla(pDescApariencia, pszAniName, s_aTablaCorrespondenciasAparienciaAni_Aleman);
            }

            if (!bEncontrado)
            {
                // Reached only when _Aleman has no row with this name. Any row found here carries
                // side code 0.
                bEncontrado = AniIdentif_GetDescDeTabla(pDescApariencia, pszAniName, s_aTablaCorrespondenciasAparienciaAni_Aliado);
            }

            // True means one row's descriptor, RangoTraje and FliToolTip included, was passed to
            // CopyFrom on the caller's object.
            return (bEncontrado);
        }

        /// <summary>
        /// Finds pszAniName through AniIdentif_GetDesc and writes a text name for that row's
        /// uniform into pszDestino. It returns false, leaving pszDestino as it was, when the name
        /// is not found or when the uniform has no case below. Example: "AleIceZ.ani" writes
        /// "UNIFORME_METRALLERO_NIEVE" and returns true; "Desnudo.ani" is found but has
        /// UNIFORME_NINGUNO, so it returns false.
        /// </summary>
        public static bool AniIdentif_GetStringUniforme(ref string pszDestino, uint uMaxNumChars, string pszAniName)
        {
            // Set only after a successful name lookup. The default case clears it again for
            // uniforms that have no text.
            bool bOk = false;
            // A local descriptor receives the lookup, so the reset and copy inside
            // AniIdentif_GetDesc never touch any object the caller owns.
            TDescApariencia pDescApariencia = new TDescApariencia();

            // This goes through AniIdentif_GetDesc, so only names in _Aleman or _Aliado can
            // succeed; a name present only in _Desarmados returns false here.
            if (AniIdentif_GetDesc(pDescApariencia, pszAniName))
            {
                bOk = true;

                // Each case writes one fixed string. Most strings equal the enum member's name,
                // but a few do not, so code that compares against these strings must use the text
                // written here rather than the member name.
                switch (pDescApariencia.uTipoUniforme)
                {
                    case TTiposUniformeCorrespondiente.UNIFORME_METRALLERO:
                        pszDestino = "UNIFORME_METRALLERO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_FUSILERO:
                        pszDestino = "UNIFORME_FUSILERO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_FRANCOTIRADOR:
                        pszDestino = "UNIFORME_FRANCOTIRADOR";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_CABO:
                        pszDestino = "UNIFORME_CABO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_OFICIAL:
                        pszDestino = "UNIFORME_OFICIAL";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_GRANADERO:
                        pszDestino = "UNIFORME_GRANADERO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_METRALLERO_JAPO:
                        pszDestino = "UNIFORME_METRALLERO_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_FUSILERO_JAPO:
                        pszDestino = "UNIFORME_FUSILERO_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_CABO_JAPO:
                        pszDestino = "UNIFORME_CABO_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_JAPO:
                        pszDestino = "UNIFORME_OFICIAL_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_RASO:
                        pszDestino = "UNIFORME_JAPO_RASO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_INFANTE:
                        pszDestino = "UNIFORME_JAPO_INFANTE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_MARINERO:
                        pszDestino = "UNIFORME_JAPO_MARINERO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_MECANICO_JAPO:
                        // The text puts JAPO before MECANICO, the reverse of the member name
                        // UNIFORME_MECANICO_JAPO.
                        pszDestino = "UNIFORME_JAPO_MECANICO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_PILOTO_JAPO:
                        pszDestino = "UNIFORME_PILOTO_JAPO";
                        break;
                    case TTiposUniformeCorrespondiente.UNIFORME_VIGIA_JAPO:
                        pszDestino = "UNIFORME_VIGIA_JAPO";
                        break;
                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_CANIONERO:
                        // The text is "UNIFORME_CANIONERO_JAPO", while the member is
                        // UNIFORME_JAPO_CANIONERO.
                        pszDestino = "UNIFORME_CANIONERO_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_CARCELERO_JAPO:
                        pszDestino = "UNIFORME_CARCELERO_JAPO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_IGNIFUGO:
                        pszDestino = "UNIFORME_JAPO_IGNIFUGO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_CURRITO:
                        pszDestino = "UNIFORME_JAPO_CURRITO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_ALMIRANTE:
                        pszDestino = "UNIFORME_JAPO_ALMIRANTE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_CASCO:
                        pszDestino = "UNIFORME_JAPO_CASCO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_JAPO_FRANCO:
                        pszDestino = "UNIFORME_JAPO_FRANCO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_SOLDADO_SS:
                        pszDestino = "UNIFORME_SOLDADO_SS";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_SS:
                        pszDestino = "UNIFORME_OFICIAL_SS";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_METRALLERO_NIEVE:
                        pszDestino = "UNIFORME_METRALLERO_NIEVE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_FUSILERO_NIEVE:
                        pszDestino = "UNIFORME_FUSILERO_NIEVE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_FRANCOTIRADOR_NIEVE:
                        pszDestino = "UNIFORME_FRANCOTIRADOR_NIEVE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_CABO_NIEVE:
                        pszDestino = "UNIFORME_CABO_NIEVE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_OFICIAL_NIEVE:
                        pszDestino = "UNIFORME_OFICIAL_NIEVE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_MECANICO:
                        pszDestino = "UNIFORME_MECANICO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_SANITARIO:
                        pszDestino = "UNIFORME_SANITARIO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_MARINERO:
                        pszDestino = "UNIFORME_MARINERO";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_OFICINISTA:
                        pszDestino = "UNIFORME_OFICINISTA";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_ALMIRANTE:
                        pszDestino = "UNIFORME_ALMIRANTE";
                        break;

                    case TTiposUniformeCorrespondiente.UNIFORME_CORONEL:
                        pszDestino = "UNIFORME_CORONEL";
                        break;

                    // Of the uniforms used anywhere in the three tables, only UNIFORME_NINGUNO
                    // lands here. It makes the method return false with pszDestino unchanged, even
                    // though the name was found.
                    default:
                        bOk = false;
                        break;
                }
            }

            // True only when the name was found and its uniform has one of the strings above.
            return (bOk);
        }

        /// <summary>
        /// Returns the tooltip code of the first row named pszAniName, or 0 when no row has that
        /// name. It scans three tables in turn: _Desarmados, then _Aleman, then _Aliado. A name
        /// found in several tables takes its code from the earliest one. Example: "Misionero.ani"
        /// is in _Desarmados with code 'R','S','O','L' and in _Aliado with 'C','C','H','U'; the
        /// _Desarmados code is returned.
        /// </summary>
        public static uint AniIdentif_GetFliTooltip(string pszAniName)
        {
            // Name of the row at index i. It is cleared again, together with i and bFinLoca,
            // before each later table is scanned.
            string pszLoca = null;
            bool bEncontrado = false;
            // Set when the empty-name row is reached, which ends the scan of the current table.
            bool bFinLoca = false;
            // Stays 0 when none of the three tables has the name, which is how a miss is reported
            // to the caller.
            uint flifli = 0;
            // Row index shared by all three scans; it is set back to 0 before the second and
            // third.
            int i = 0;

            // The loop ends on a match or at the empty-name row. Without that row, i would run
            // past the array and throw IndexOutOfRangeException.
            while (!bEncontrado && !bFinLoca)
            {
                pszLoca = s_aTablaCorrespondenciasAparienciaAni_Desarmados[i].pszAniName;

                // The terminator row is never compared with the input, so it can never be the
                // match.
                if (pszLoca.Length > 0)
                {
                    // Base.stricmp returning 0 counts as equal. The first equal row ends the scan,
                    // so later rows with the same name are never read.
                    if (Base.stricmp(pszAniName, pszLoca) == 0)
                    {
                        // Only the tooltip code is taken from the row; the rest of its descriptor
                        // is not read.
                        flifli = s_aTablaCorrespondenciasAparienciaAni_Desarmados[i].DescApariencia.FliToolTip;
                        bEncontrado = true;
                    }
                }
                else
                {
                    bFinLoca = true;
                }

                // i also advances after a match, but the loop condition then ends the scan and the
                // value is not used again.
                i++;
            }

            // _Aleman is scanned only when no _Desarmados row had the name.
            if (!bEncontrado)
            {
                // Restart at row 0 with the end flag cleared. Without this, the scan would start
                // where the _Desarmados scan stopped and skip the first rows of _Aleman.
                i = 0;
                bFinLoca = false;
                pszLoca = null;

                while (!bEncontrado && !bFinLoca)
                {
                    // Same scan as above, now over _Aleman and ending at its empty-name row.
                    pszLoca = s_aTablaCorrespondenciasAparienciaAni_Aleman[i].pszAniName;

                    if (pszLoca.Length > 0)
                    {
                        if (Base.stricmp(pszAniName, pszLoca) == 0)
                        {
                            // _Aleman rows such as "JapoTorturador.ani", which also appear in
                            // _Desarmados, are never read here, because the earlier scan already
                            // matched them.
                            flifli = s_aTablaCorrespondenciasAparienciaAni_Aleman[i].DescApariencia.FliToolTip;
                            bEncontrado = true;
                        }
                    }
                    else
                    {
                        bFinLoca = true;
                    }

                    i++;
                }
            }

            // Last fallback: _Aliado is scanned only if neither earlier table has the name.
            if (!bEncontrado)
            {
                // The same reset as before the _Aleman scan, for the same reason: a scan that
                // starts past row 0 would miss rows.
                i = 0;
                bFinLoca = false;
                pszLoca = null;

                while (!bEncontrado && !bFinLoca)
                {
                    // Same scan again, over _Aliado up to its empty-name row.
                    pszLoca = s_aTablaCorrespondenciasAparienciaAni_Aliado[i].pszAniName;

                    if (pszLoca.Length > 0)
                    {
                        if (Base.stricmp(pszAniName, pszLoca) == 0)
                        {
                            // A match here means the name exists only in _Aliado, such as
                            // "AmSubCap.ani" or "PresoGuinnes.ani".
                            flifli = s_aTablaCorrespondenciasAparienciaAni_Aliado[i].DescApariencia.FliToolTip;
                            bEncontrado = true;
                        }
                    }
                    else
                    {
                        bFinLoca = true;
                    }

                    i++;
                }
            }

            // 0 when all three scans reach their terminators without a match.
            return (flifli);
        }

        /// <summary>
        /// Name search used by AniIdentif_GetDesc. It walks pCorrespondenciaAni from row 0 to the
        /// empty-name row and passes the first row whose name Base.stricmp reports equal to
        /// CopyFrom on pDescApariencia. A repeated name only ever yields its earlier row:
        /// "AlePistDelgado.ani" appears twice in _Aleman and always gives ARMA_ALEMAN_PISTOLA with
        /// UNIFORME_METRALLERO, never the later ARMA_ALEMAN_FUSIL row.
        /// </summary>
        private static bool AniIdentif_GetDescDeTabla(TDescAparienciaPC pDescApariencia, string pszAniName, TCorrespondenciaAparienciaAni[] pCorrespondenciaAni)
        {
            // Ends the loop as soon as a row matches, and is the return value.
            bool bEncontrado = false;
            int i;

            i = 0;
            // The end test reads Length, so the table must end with an empty-name row and no row
            // may have a null name. Without the terminator, the loop throws
            // IndexOutOfRangeException once i passes the end.
            while (!bEncontrado && (pCorrespondenciaAni[i].pszAniName.Length > 0))
            {
                // The row name is passed first and the searched name second; a return of 0 is
                // taken as equality.
                if (Base.stricmp(pCorrespondenciaAni[i].pszAniName, pszAniName) == 0)
                {
                    bEncontrado = true;
                    // pDescApariencia still refers to the caller's own object, so later changes
                    // the caller makes go there, not to the table row. On a miss the descriptor is
                    // left as the caller passed it.
                    pDescApariencia.CopyFrom(pCorrespondenciaAni[i].DescApariencia);
                } //stricmp
                // i also advances after a match; the loop condition then stops the scan.
                i++;
            }//while

            return (bEncontrado);
        }

        /// <summary>
        /// Descriptor search used by AniIdentif_GetAni. It returns the name of the first row before
        /// the terminator that matches pDescApariencia, or null. A row matches when
        /// AniIdentif_ComparaDescs finds all seven compared fields equal. As a special case, it
        /// also matches when the requested weapon is ARMA_ALIADO_BAZOOKA and the row carries that
        /// same weapon, whatever its side, uniform or flags.
        /// </summary>
        private static string AniIdentif_GetAniDeTabla(TDescAparienciaPC pDescApariencia, TCorrespondenciaAparienciaAni[] pCorrespondenciaAni)
        {
            // Serves as both the result and the found flag: non-null ends the loop.
            string pszAniName = null;
            int i;

            i = 0;
            // The loop runs while nothing has matched and rows remain before the empty-name row.
            // The same terminator rule applies as in the name search.
            while ((pszAniName == null) && (pCorrespondenciaAni[i].pszAniName.Length > 0))
            {
                // Bazooka example: a side 0 descriptor with weapon ARMA_ALIADO_BAZOOKA and uniform
                // UNIFORME_NINGUNO fails AniIdentif_ComparaDescs against "AliBazokero.ani", whose
                // uniform is UNIFORME_METRALLERO. It still matches through the first test and
                // returns "AliBazokero.ani". For every other weapon only the full comparison
                // counts.
                if (((pDescApariencia.IdArma == IdArma.Val.ARMA_ALIADO_BAZOOKA) && (pCorrespondenciaAni[i].DescApariencia.IdArma == pDescApariencia.IdArma)) || AniIdentif_ComparaDescs(pDescApariencia, pCorrespondenciaAni[i].DescApariencia))
                {
                    pszAniName = pCorrespondenciaAni[i].pszAniName;
                } //if
                // Incremented after a match too; the now non-null name ends the loop before i is
                // used again.
                i++;
            }//while

            // null when the terminator is reached first; AniIdentif_GetAni passes it straight on
            // to its caller.
            return (pszAniName);
        }

    }
