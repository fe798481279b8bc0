/// <summary>
/// Holds per-character cover data and drives the visual object shown for a mobile parapet.
/// DATOS_APOSTADO records whether the character is covered at a window or behind a mobile parapet,
/// counts the shots each kind of cover has taken and decides whether a gunshot is blocked. Run
/// advances that visual each frame while it exists. A mobile parapet's visual is created when cover
/// is set and destroyed when the shot count passes the supported limit, when cover is removed, or
/// when ClearParapetoMovil is called. Loading a save rebuilds it from the stored position.
/// </summary>
public class TINFO_CHUSMA
{
	public DATOS_APOSTADO DatosApostado = new DATOS_APOSTADO();

	public void Clear()
	{
		DatosApostado.Clear();
	}

	public void Run()
	{
		if (DatosApostado.pCAS != null)
		{
			DatosApostado.pCAS.Run();
		}
	}

	public int Serialise(ISavRW _pRW)
	{
		DatosApostado.Serialise(_pRW);

		return 0;
	}

	public class DATOS_APOSTADO
	{
		/// <summary>
		/// F_EN_VENTANA and F_PARAPETO_MOVIL select the cover kind, and BITS_TEST masks just those
		/// two bits for the switches below. Both setters call Clear first, so they never leave both
		/// bits set together.
		/// </summary>
		const uint
		F_NULO = 0x00000000,
		F_INIT = 0x00000001,

		// Tipos de parapeteado
		F_EN_VENTANA = 0x00000010,
		F_PARAPETO_MOVIL = 0x00000020,
		BITS_TEST = F_EN_VENTANA | F_PARAPETO_MOVIL;


		//--------------------------
		public uint uFlagsParapetado = 0;
		/// <summary>
		/// Preserved across Clear by the setters and by QuitaApostado, so mobile-parapet damage
		/// accumulates across repeated cover sessions.
		/// </summary>
		public uint uDisparosRecibidosParapetoMovil = 0;
		public uint uDisparosSoportados = 0;
		public uint uDisparosRecibidosVentana = 0;
		public float fAngInicial = 0;
		/// <summary>
		/// Both angle fields are in degrees. TestEnAnguloParapeto uses them to build the covered
		/// arc around fAngInicial.
		/// </summary>
		public float fAngDerecha = 0; // Valoer infra sumado al angulo resultante del Inicial
		public float fAngIzquierda = 0; // Valor supra  sumado al angulo resultante del Inicial
		public CBicho pVentana = null;

		// Cosas del DIORAMA
		public CChumi_AnimSimple pCAS = null; // Al ser no reusable, este puntero no se serializa nunca
		public int iEscVD;
		public TVector3 posVD;
		public TAngulo angVD;

		public void Clear()
		{
			uFlagsParapetado = F_NULO;
			uDisparosRecibidosParapetoMovil = 0;
			uDisparosSoportados = 0;
			uDisparosRecibidosVentana = 0;

			fAngInicial = 0;
			fAngDerecha = 0;
			fAngIzquierda = 0;

			pVentana = null;
			// Cosas del DIORAMA
			pCAS = null;
			// A scene index of -1 marks that no visual is placed.
			iEscVD = -1;
			posVD = TVector3.Zero;
		}

		public void SetParapetoMovil(uint _uNumeroSoportado, float _fAngInicial, float _fAngDerecha, float _fAngIzquierda, CBicho _pMiBicho)
		{
			uint uRecibidos = uDisparosRecibidosParapetoMovil;  // Guardar, que el Clear( nos lo borra )

			Clear();

			if (_pMiBicho != null)
			{
				uFlagsParapetado = F_INIT;
				uFlagsParapetado |= F_PARAPETO_MOVIL;

				fAngInicial = _fAngInicial;
				fAngDerecha = _fAngDerecha;
				fAngIzquierda = _fAngIzquierda;

				uDisparosRecibidosParapetoMovil = uRecibidos;
				uDisparosSoportados = _uNumeroSoportado;

				TAngulo tAng = _pMiBicho.GetAngulo();
				TVectorCyl vPosNueva;
				TVector3 posNueva = new TVector3();

				// Places the parapet visual 30 units from the character, using a cylindrical
				// offset at zero angle relative to the character's heading and zero height.
				vPosNueva = GlobalMembers.MakeVectorCyl(TAngulo.c_ZeroAng, 30.0f, 0);
				GlobalMembers.AddVector(ref posNueva, _pMiBicho.GetPos(), tAng, vPosNueva);

				// Cosas del DIORAMA
				CreaVD(_pMiBicho.m_nEscenario, posNueva, tAng);
			}
		}
		public void ClearParapetoMovil()
		{
			// Only the mobile bit is cleared, so F_INIT and the shot counters stay as they are.
			uFlagsParapetado &= ~F_PARAPETO_MOVIL;


			// Cosas del DIORAMA
			DestruyeVD();
		}


		public void SetEnVentana(uint _uNumeroSoportado, CBicho _pMiBicho, CBicho _pVentana)
		{
			uint uRecibidos = uDisparosRecibidosParapetoMovil;  // Guardar, que el Clear() nos lo borra

			Clear();

			if (_pMiBicho != null && _pVentana != null)
			{
				uFlagsParapetado = F_INIT;
				uFlagsParapetado |= F_EN_VENTANA;

				pVentana = _pVentana;
				// Window hits always restart at zero, unlike the mobile counter, which is carried
				// over.
				uDisparosRecibidosVentana = 0;
				uDisparosSoportados = _uNumeroSoportado;

				_pMiBicho.PonFlagApostado();

				uDisparosRecibidosParapetoMovil = uRecibidos;
			}
		}

		public void QuitaApostado(CBicho _pMiBicho)
		{
			uint uRecibidos = uDisparosRecibidosParapetoMovil;

			if (0 != (uFlagsParapetado & F_PARAPETO_MOVIL))
			{
				DestruyeVD();
			}

			Clear();

			if (_pMiBicho != null)
			{
				_pMiBicho.QuitaFlagApostado();
			}

			uDisparosRecibidosParapetoMovil = uRecibidos;
		}

		//-------------------------------------------------------------
		// IncrementaCuentaDisparosRecibidos
		//-------------------------------------------------------------
		public void
		IncrementaCuentaDisparosRecibidos()
		{
			// Only the counter for the active cover kind grows. With no cover set, nothing is
			// counted, but the destruction test still runs.
			switch (uFlagsParapetado & BITS_TEST)
			{
				case F_EN_VENTANA:
					uDisparosRecibidosVentana++;
					break;
				case F_PARAPETO_MOVIL:
					uDisparosRecibidosParapetoMovil++;
					break;
				default:
					break;
			}

			// Si me recuenta a destruir
			if (TestParapetoDestruido())
			{
				DestruyeVD();
			}
		}

		//-------------------------------------------------------------
		// DimeSiMeCubres
		//-------------------------------------------------------------
		public bool
		DimeSiMeCubres(CBicho _pMiBicho, TMsgImpacto _pImpacto)
		{
			bool bTeCubro = false;

			CImpacto.TInfoImpacto pInfo = _pImpacto.pImpacto.GetInfo();

			// Only bullet impacts from these four weapon kinds can be blocked; every other impact
			// type always gets through.
			switch (pInfo.TipoImpacto)
			{
				case CImpacto.TTipoImpacto.PISTOLA:
				case CImpacto.TTipoImpacto.RIFLE:
				case CImpacto.TTipoImpacto.METRALLETA:
				case CImpacto.TTipoImpacto.RIFLECORTO:
					{
						switch (uFlagsParapetado & BITS_TEST)
						{
							case F_EN_VENTANA:
								{
									// Cover still holds while the hits taken are at most the
									// limit. With a limit of 3, hits 0 to 3 can be blocked, and
									// the 4th counted hit makes TestParapetoDestruido true.
									if (uDisparosRecibidosVentana <= uDisparosSoportados)
									{
										bTeCubro = TestEnAnguloVentana(_pMiBicho, _pImpacto);
									}
								}
								break;
							case F_PARAPETO_MOVIL:
								{
									if (uDisparosRecibidosParapetoMovil <= uDisparosSoportados)
									{
										bTeCubro = TestEnAnguloParapeto(_pMiBicho, _pImpacto);
									}
								}
								break;
							default:
								break;
						}
					}
					break;
				default:
					break;
			}

			return bTeCubro;
		}

		//-------------------------------------------------------------
		// TestEnAnguloParapeto
		//-------------------------------------------------------------
		public bool
		TestEnAnguloParapeto(CBicho _pMiBicho, TMsgImpacto _pImpacto)
		{
			bool bTeCubro = false;

			// The shooter's position comes from the impact's dummy, then its character, then the
			// stored origin position, in that order.
			TVector3 tPosEmisor =
				(_pImpacto.pDummy != null) ? _pImpacto.pDummy.GetPos() :
				(_pImpacto.pBicho != null) ? _pImpacto.pBicho.GetPos() :
				(_pImpacto.DescPosOrigen.Posicion);


			TAngulo ang1 = new TAngulo(), ang2 = new TAngulo(), angImpacto = new TAngulo();
			TAngulo angInicial = TAngulo.MakeAnguloGrados(fAngInicial);

			// The covered arc runs from the initial angle minus the right span to the initial
			// angle plus the left span. For example, 90, 45 and 45 cover 45 to 135 degrees.
			ang1.SetResta(angInicial, TAngulo.MakeAnguloGrados(fAngDerecha));
			ang2.SetSuma(angInicial, TAngulo.MakeAnguloGrados(fAngIzquierda));

			TVector3 diffVec = TVector3.Zero;
			// The vector points from the covered character toward the shooter, so the angle
			// compared is the direction the shot comes from.
			GlobalMembers.SubVector(ref diffVec, tPosEmisor, _pMiBicho.GetPos());

			angImpacto.SetFromVector(diffVec.x, diffVec.y);

			if (angImpacto.EstaEntreDosAngulos(ang1, ang2))
			{
				bTeCubro = true;
			}

			return bTeCubro;
		}


		//-------------------------------------------------------------
		// TestEnAnguloVentana
		//-------------------------------------------------------------
		public bool
		TestEnAnguloVentana(CBicho _pMiBicho, TMsgImpacto _pImpacto)
		{
			bool bTeCubro = false;

			TSector pSectorEmisor =
				(_pImpacto.pDummy != null) ? _pImpacto.pDummy.GetSector() :
				(_pImpacto.pBicho != null) ? _pImpacto.pBicho.GetSector() :
				(_pImpacto.DescPosOrigen.pSector);

			if (_pMiBicho != null && _pMiBicho.GetDummy() != null)
			{
				// At a window, cover depends only on whether the shooter's sector and the
				// character's dummy sector belong to the same scenario, not on any angle.
				bTeCubro = Misc.CompruebaSectoresPertenecenAlMismoEscenario(_pMiBicho.GetDummy().GetSector(), pSectorEmisor);
			}
			return bTeCubro;
		}

		//-------------------------------------------------------------
		// CreaVD
		//-------------------------------------------------------------
		public bool
		CreaVD(int _iEscenario, TVector3 _posParapeto, TAngulo _tAng)
		{
			bool bCreado = false;

			iEscVD = _iEscenario;
			posVD = _posParapeto;
			angVD.CopyFrom(_tAng);

			pCAS = new CChumi_AnimSimple();

			if (pCAS != null)
			{
				// Success is reported only when Init returns 0. The object stays assigned to pCAS
				// even when Init fails.
				if (pCAS.Init("parapeto.abi", "BASE", iEscVD, posVD, angVD, null, 10, 10) == 0)
				{
					bCreado = true;
				}
			}

			return bCreado;
		}

		//-------------------------------------------------------------
		// DestruyeVD
		//-------------------------------------------------------------
		public void
		DestruyeVD()
		{
			if (pCAS != null)
			{
				pCAS.End();
				pCAS = null;
			}
		}

		//-------------------------------------------------------------
		// TestParapetoDestruido
		//-------------------------------------------------------------
		public bool
		TestParapetoDestruido()
		{
			bool bDestruido = false;

			// Si me recuenta a destruir...
			switch (uFlagsParapetado & BITS_TEST)
			{
				case F_EN_VENTANA:
					if (uDisparosRecibidosVentana > uDisparosSoportados)
					{
						bDestruido = true;
					}
					break;
				case F_PARAPETO_MOVIL:
					if (uDisparosRecibidosParapetoMovil > uDisparosSoportados)
					{
						bDestruido = true;
					}
					break;
				default:
					break;
			}

			return bDestruido;
		}

		public int Serialise(ISavRW _pRW)
		{
			uFlagsParapetado = _pRW.savType(uFlagsParapetado);
			uDisparosRecibidosParapetoMovil = _pRW.savType(uDisparosRecibidosParapetoMovil);
			uDisparosSoportados = _pRW.savType(uDisparosSoportados);
			uDisparosRecibidosVentana = _pRW.savType(uDisparosRecibidosVentana);

			fAngInicial = _pRW.savType(fAngInicial);
			fAngDerecha = _pRW.savType(fAngDerecha);
			fAngIzquierda = _pRW.savType(fAngIzquierda);

			pVentana = _pRW.savPtr(pVentana);

			// Cosas del DIORAMA ( puntero y posición )
			iEscVD = _pRW.savType(iEscVD);
			posVD = _pRW.savType(posVD);
			angVD = _pRW.savType(angVD);

			if (_pRW.IsReading())
			{
				// Rebuilds the visual only for a mobile parapet whose saved hit count has not yet
				// passed the limit, matching the state before saving.
				if (0 != (uFlagsParapetado & F_PARAPETO_MOVIL) && !TestParapetoDestruido())
				{
					CreaVD(iEscVD, posVD, angVD);
				}
			}

			return 0;
		}
	};
};
