/*
 * A static bridge that game logic calls to act on Unity. It creates prefabs under the world root,
 * giving them a shared scale and a tag or "GameObj_" name that DeleteWorldPrefabs later uses to
 * find and remove them. It also forwards HUD, cursor, video, notebook, PIP, map and block requests
 * to their managers. Three static fields carry state between calls: a running instance counter
 * used for object names, the last cursor lookup (shared by SetCursor and GetCursor), and a 32-bit
 * mask of collected breadcrumbs that persists until BreadcrumbStartLevel replaces it.
 */
using System;
using UnityEngine;

public static class GameToUnity
{
    /// <summary>
    /// Each value is cast to int and used as an index into ParticlePrefabs.Instance().allParticles,
    /// so renumbering or reordering these entries changes which prefab is spawned.
    /// </summary>
    public enum ParticleSystem
    {
        Grenade = 0,
        SmokeTrail = 1,
        GasGrenade = 2,
        Molotov = 3,
        TankMine = 4,
        AntiPersonelMine = 5,
        SmokeBomb = 6,
        WaterMine = 7,
        WakeZodiak = 8,
        WakeSpeedboat = 9,
        WakeAnfibia = 10,
        SwimingParticles1 = 11,
        SwimingParticles2 = 12,
        ShowerSpray = 13,
        FountainWater = 14,
        SplashSmall = 15,
        SplashMedium = 16,
        SplashLarge = 17,
        Tobacco = 18,
        Blood = 19,
        BloodUnderwater = 20,
        Fire = 21,
        FireBBQ = 22,
        flameThrower = 23,
        Sparks = 24,
        TrainSmoke = 25,
        SmokeChimneyLight = 26,
        SmokeChimneyDark = 27,
        SteamParticles = 28,
        SteamConstant = 29,
        BazookaParticles = 30,
        SleepParticle = 31,
        BuryBodyDust = 32,
        FireCamp = 33,
        UnderwaterBubbles = 34,
    }

    /// <summary>
    /// Incremented once for every object named by InstantiatePrefabInWorld or
    /// InstantiateAbiInstancePrefab, and formatted as eight uppercase hex digits; for example, the
    /// value 26 produces "GameObj_0000001A".
    /// </summary>
    static int s_instanceId;
    /// <summary>
    /// Holds the last lookup that SetCursor or GetCursor saw, so a name fetched through GetCursor
    /// already counts as current for a later SetCursor with the same name.
    /// </summary>
    static GameCursor.BitmapLookup s_cursorLookup;
    /// <summary>
    /// Bit n set means breadcrumb n has been collected; being a uint, the mask holds at most 32
    /// crumbs.
    /// </summary>
    static uint s_bufferedBreadCrumbFlags = 0;

    #region Game Object Functionality
	    /// <summary>
	    /// Returns null for a null prefab. Otherwise it parents the instance to the world root when
	    /// one exists, names it with the shared counter, applies the caller's tag and sets the
	    /// common object scale.
	    /// </summary>
	    public static GameObject InstantiatePrefabInWorld(GameObject aPrefab, string aTag)
	    {
		    if (aPrefab != null)
		    {
			    GameObject worldRoot    = World.Instance().gameObject;
			    // With no world root, the instance is created at scene level, outside the
			    // hierarchy that DeleteWorldPrefabs walks.
			    GameObject gameInstance = worldRoot != null ? GameObject.Instantiate(aPrefab, worldRoot.transform) : GameObject.Instantiate(aPrefab);
			    gameInstance.name 	    = CBicho.GetDebugName("GameObj_" + string.Format("{0:X8}", s_instanceId++));
			    gameInstance.tag 	    = aTag;
			    gameInstance.transform.localScale = OriginalGame.Instance().m_objectScale;
			    return gameInstance;
		    }
		    return null;
	    }

	    public static void DeleteWorldPrefabs()
	    {
		    GameObject worldRoot = World.Instance().gameObject;
		    if(worldRoot != null)
		    {
			    // Counting down from the last child keeps the indexes of children not yet visited
			    // unchanged, whatever happens to the ones already visited.
			    for (int i = worldRoot.transform.childCount - 1; i >= 0; --i)
			    {
				    // A child is removed if its name carries the "GameObj_" prefix or if it has
				    // one of the tags given by the instantiate methods in this class; anything
				    // else under the world root stays.
				    bool deleteChild = worldRoot.transform.GetChild(i).name.StartsWith("GameObj_");
				    var childTag = worldRoot.transform.GetChild(i).tag;
				    if (childTag == "ABI" || childTag == "MBI" || childTag == "POLY" ||
				        childTag == "SPRITE"  || childTag == "PARTICLE" || childTag == "LIGHT")
				    {
					    deleteChild = true;
				    }
				    if (deleteChild) {
					    // Unity's Destroy is deferred to the end of the frame, so the removed
					    // children still exist for the rest of this frame.
					    UnityEngine.Object.Destroy( worldRoot.transform.GetChild(i).gameObject );
				    }
			    }
		    }
	    }

    #endregion

    #region Object Functionality
        /// <summary>
        /// Does nothing when the object is null or has no AbiInstance component; a null name still
        /// sets the visual but skips the view-disable flags.
        /// </summary>
        public static void SetGameVisualDinamico(GameObject anObject, CControladorAnimacion3d anAnimator, CVisualDinamico aGameRenderObj, string aName) {
	        if(anObject != null) {
		        AbiInstance abiInst = anObject.GetComponent<AbiInstance>();
		        if(abiInst != null) {
			        abiInst.SetGameVisualDinamico(anAnimator, aGameRenderObj);

			        // Set the disable flags property name..
			        if(aName != null) {
				        abiInst.SetDisableInViewFlags(aName);
			        }
		        }
	        }
        }

        /// <summary>
        /// AbiInstance stores the opposite flag ("disable"), so the requested state is inverted
        /// before it is passed on.
        /// </summary>
        public static void GameObjectEnableShadowWithFade(GameObject anObject, bool aEnableShadow) {
	        if(anObject != null) {
		        AbiInstance abiInst = anObject.GetComponent<AbiInstance>();
		        if(abiInst != null) {
			        // Game exclusive flag is disable shadow casting, we want to disable with a fade animation..
			        abiInst.SetDisableShadowCastingWithFade(!aEnableShadow);
		        }
	        }
        }
    #endregion

    #region Hud

        public static void SelectCharacter(IdAliado.Val aCharacterId, CBicho aBicho) {
	        HUD_CharacterSelect.Instance().SelectCharacter(aCharacterId, aBicho);
        }
	#endregion

	#region AbiInstance Functionality

		// -----------------------------------------------------------------------------------------
		//  Icono Instance
		// ---------
		// ABI instances are objects that use abi files. This implementation of icono abi instances
		// will be generic for any object in any game mode. The intention is for abi instances to
		// keep most of the original code and modify as little as possible, and to abstract most of
		// the unity-specific stuff that was, incorrectly, added in the original game code.
		// This implementation only expands a minimum of the original game code, and the only features
		// added are facilities for calls to unity.
		// -----------------------------------------------------------------------------------------

		public static LevelData.AbiEntry GetAbiEntry(string anAbiFilename) {
            // The filename is logged before the lookup, so it appears in the log even when no
            // entry is found.
            Logging.AbiFile(anAbiFilename);
            return LevelData.FindAbiEntry(anAbiFilename);
        }

		/// <summary>
		/// Returns null when the entry or the shared ABI prefab is missing, or while CBicho reports
		/// that it is creating a dummy.
		/// </summary>
		public static UnityEngine.GameObject InstantiateAbiInstancePrefab(LevelData.AbiEntry anAbiEntry) {
			GameObject prefab = OriginalGame.GetAbiInstancePrefab();
			if(anAbiEntry != null && prefab != null) {
                // Do not instantiate object when creating dummies..
                if(CBicho.IsCreatingDummy())
					return null;

               GameObject worldRoot = World.Instance().gameObject;
				GameObject gameInstance = worldRoot != null ? GameObject.Instantiate(prefab, worldRoot.transform) : GameObject.Instantiate(prefab);
				gameInstance.name 	= CBicho.GetDebugName("GameObj_" + string.Format("{0:X8}", s_instanceId++));
				// The "ABI" tag is one of those DeleteWorldPrefabs removes.
				gameInstance.tag 	= "ABI";
				AbiInstance abiInst = gameInstance.GetComponent<AbiInstance>();
				// The entry is attached only when the prefab carries an AbiInstance; without one,
				// the object is still returned, but with no entry.
				if(abiInst != null) {
					abiInst.SetAbiEntry(anAbiEntry);
                }

				gameInstance.transform.localScale = OriginalGame.Instance().m_objectScale;
				return gameInstance;
			}
			return null;
		}
	#endregion

	#region Mbi Instance

		// -------------------------------------------------------------------------
		//  Get MBI entry
		// ---------------
		public static LevelData.MbiEntry GetMbiEntry(string anMbiFilename) {
            return LevelData.FindMbiEntry(anMbiFilename);
        }
	#endregion

	#region Grl Instance

		// -------------------------------------------------------------------------
		//  Grl Prefab
		// ------------
		public static GrlPrefab GetGrlPrefab(string aFilename) {
            return LevelData.FindGrlPrefab(aFilename);
        }
	#endregion

	#region Sprite Instance

		// -------------------------------------------------------------------------
		//  Sprite instance
		// -----------------
		public static GameObject GetMaskedSpritePrefab() {
            // Returns the stored prefab reference itself rather than an instance; the null test
            // yields null in either case.
            if(OriginalGame.Instance().m_maskedSpriteInstancePrefab != null) {
				// We instantiate the object in this game mode..
				return OriginalGame.Instance().m_maskedSpriteInstancePrefab;
			}

			return null;
		}
	#endregion

	#region Poli Instance

		// -------------------------------------------------------------------------
		//  Poli instance
		// ---------------
		public static GameObject GetPolyPrefab() {
            // Like the other prefab getters, this hands back the stored reference; the caller must
            // instantiate it.
            if(OriginalGame.Instance().m_laserInstancePrefab != null) {
				// We instantiate the object in this game mode..
				return OriginalGame.Instance().m_laserInstancePrefab;
			}

			return null;
		}
	#endregion

	#region Zone Instances

		// -------------------------------------------------------------------------
		//  Zone outline
		// ---------------
		public static GameObject GetZoneOutlinePrefab() {
            // Returns the configured zone outline prefab, or null when none is set.
            if(OriginalGame.Instance().m_zoneOutlinePrefab != null) {
				return OriginalGame.Instance().m_zoneOutlinePrefab;
			}

			return null;
		}
	#endregion

	#region Sonic Bitmap Instance

		// -------------------------------------------------------------------------
		//  Sonic Bitmap Instance
		// -----------------------
		public static GameObject GetSonicBitmapPrefab() {
            // Returns the prefab reference rather than a created object.
            if(OriginalGame.Instance().m_sonicBitmapInstancePrefab != null) {
				// We instantiate the object in this game mode..
				return OriginalGame.Instance().m_sonicBitmapInstancePrefab;
			}

			return null;
		}
	#endregion

	#region Cable Instance

		// -------------------------------------------------------------------------
		//  Cable instance
		// ----------------
		public static GameObject GetCablePrefab() {
            // Unlike the neighbouring getters, this returns the field directly, with no null test.
            return OriginalGame.Instance().m_cableInstancePrefab;
		}
	#endregion

	#region GameUIManagerGameToUnity
        public static void SetPauseMenu() {
			GameUIManager.ActivatePauseMenu();
        }


        // Hud Mode..
        public static void EnableHud(bool aSetting) {
			// Shows or hides the HUD root object; it is a no-op when the UI manager has no HUD
			// object.
			GameObject mainCanvasObj = GameUIManager.GetHudObject();
			if(mainCanvasObj != null) {
				mainCanvasObj.SetActive(aSetting);
			}
        }


        // Cinemascope Mode
        public static void EnableCinemascope(bool aSetting) {
			// The same flag drives both calls, so the cursor is hidden while cinemascope is on and
			// shown again when it is turned off.
			GameCursor.HideCursor(aSetting);
			Cinemascope.EnableCinemascope(aSetting);
        }
    #endregion

    #region Cursor System

        /// <summary>
        /// GameCursor.SetCursor is called only when the lookup for this name differs from the last
        /// one seen, so repeated calls with the same name cost only the lookup.
        /// </summary>
        public static void SetCursor(string aBitmapName) {
			GameCursor.BitmapLookup lookup = GameCursor.GetCursorLookup(aBitmapName);
			if(lookup != s_cursorLookup) {
				s_cursorLookup = lookup;
				GameCursor.SetCursor(lookup);
			}
        }

		/// <summary>
		/// Returns the bitmap only when the lookup changed since the last cursor call; asking twice
		/// in a row for the same name returns the texture the first time and null the second.
		/// </summary>
		public static Texture2D GetCursor(string aBitmapName) {
			GameCursor.BitmapLookup lookup = GameCursor.GetCursorLookup(aBitmapName);
			if(lookup != s_cursorLookup) {
				s_cursorLookup = lookup;
				if(lookup != null) {
					return lookup.m_bitmap;
				}
			}
			return null;
		}
    #endregion

    #region Particle Instance

		// -------------------------------------------------------------------------
		//  Particle instance
		// ---------------
		public static ParticleFunctionality InstantiateParticleSystem(GameToUnity.ParticleSystem aSystem, TVector3 aPos, TVector3 aDir, int aScenario) {
			// The enum value indexes the particle prefab array directly; an empty slot makes the
			// method return null.
			GameObject prefab = ParticlePrefabs.Instance().allParticles[(int)aSystem];
			if(prefab != null) {
				GameObject worldRoot = World.Instance().gameObject;
				GameObject gameObject = worldRoot != null ? GameObject.Instantiate(prefab, worldRoot.transform) : GameObject.Instantiate(prefab);
				gameObject.tag = "PARTICLE";
				// In 3D scenarios, the object and all its descendants move to the
				// interior-particle layer.
				if(OriginalGame.IsScenario3D(aScenario))  {
					GameToUnity.SetLayer (gameObject, World.layerMaskInteriorParticles);
				}
				gameObject.transform.localScale = OriginalGame.Instance().m_objectScale;
				// Game coordinates treat z as height, so y and z are swapped for Unity and then
				// scaled; for example, aPos (10, 20, 5) with a world scale of 0.1 gives a local
				// position of (1, 0.5, 2).
				gameObject.transform.localPosition = new Vector3(aPos.x, aPos.z, aPos.y) * OriginalGame.Instance().m_worldScale;
				Vector3 eularDir = UnityToGame.GetUnityEulerRot(aDir);
				gameObject.transform.localEulerAngles = eularDir;
				// This may return null if the prefab has no ParticleFunctionality component, even
				// though an object was created.
				return gameObject.GetComponent<ParticleFunctionality>();
			}
			return null;
		}

		/// <summary>
		/// Recurses depth-first, so every descendant at any depth gets the layer, not just direct
		/// children.
		/// </summary>
		public static void SetLayer(GameObject anObj, int aLayer) {
			anObj.layer = aLayer;
			for (int i = 0; i < anObj.transform.childCount; ++i) {
				SetLayer(anObj.transform.GetChild(i).gameObject, aLayer);
			}
		}

		/// <summary>
		/// aSystem must be non-null, because its gameObject is read before any check. Position uses
		/// the same y/z swap and scale as InstantiateParticleSystem.
		/// </summary>
		public static ParticleFunctionality UpdateParticleSystemPos(ParticleFunctionality aSystem, TVector3 aPos, TVector3 aDir) {
			GameObject gameObject = aSystem.gameObject;
			if(gameObject != null) {
				GameObject worldRoot = World.Instance().gameObject;
				gameObject.transform.localScale = OriginalGame.Instance().m_objectScale;
				gameObject.transform.localPosition = new Vector3(aPos.x, aPos.z, aPos.y) * OriginalGame.Instance().m_worldScale;
				// The rotation is set to the world root's rotation, and the world root must exist
				// at this point.
				gameObject.transform.rotation = worldRoot.transform.rotation;

				return gameObject.GetComponent<ParticleFunctionality>();
			}
			return null;
		}
	#endregion

	#region Camera Virtual Position

		/// <summary>
		/// Flattens a 3D position onto the active 2D view. Height (z times the height scale) is
		/// moved onto the screen axis that faces the camera, and z is set to zero.
		/// </summary>
		public static TVector3 UpdateToBodgedPos(TVector3 aPosition) {
			// For example, position (100, 50, 10) with a height scale of 2 gives a height of 20.
			// That yields (100, 70, 0) for the back view, (80, 50, 0) for the left, (100, 30, 0)
			// for the front and (120, 50, 0) for the right.
			float height = (aPosition.z * OriginalGame.Instance().m_coordinateHeightScale);

			TVector3 bodgedPos = TVector3.Zero;
			switch(MapManager.Instance().GetActiveViewIndex())
			{
                // Any view index not listed, including a negative "no view" index, is treated as
                // the back view.
                default:
                case (int)MapView.CameraViews.View_Back:  bodgedPos = new TVector3(aPosition.x,          aPosition.y + height, 0.0f); break;
                case (int)MapView.CameraViews.View_Left:  bodgedPos = new TVector3(aPosition.x - height, aPosition.y,          0.0f); break;
				case (int)MapView.CameraViews.View_Front: bodgedPos = new TVector3(aPosition.x,          aPosition.y - height, 0.0f); break;
				case (int)MapView.CameraViews.View_Right: bodgedPos = new TVector3(aPosition.x + height, aPosition.y,          0.0f); break;
			}

			return bodgedPos;
		}
	#endregion

	#region SpotLight Functionality

		// -------------------------------------------------------------------------
		//  Spotlight instance
		// ---------------
        public static GameObject InstantiateSpotLightInWorld(CFocoLogico aGameSpotlight) {
			// aGameSpotlight must be non-null, because its name is read to name the instance; the
			// "LIGHT" tag lets DeleteWorldPrefabs remove it even though the name lacks the
			// "GameObj_" prefix.
			GameObject prefab = OriginalGame.Instance().m_spotlightInstancePrefab;
			if(prefab != null) {
				GameObject worldRoot	= World.Instance().gameObject;
				GameObject gameInstance = worldRoot != null ? GameObject.Instantiate(prefab, worldRoot.transform) : GameObject.Instantiate(prefab);
				gameInstance.name 		= 	aGameSpotlight.GetNombre();
				gameInstance.tag 	    =	"LIGHT";
				gameInstance.transform.localScale = OriginalGame.Instance().m_objectScale;
				SpotlightInstance spotlightInstance = gameInstance.GetComponent<SpotlightInstance>();
				if(spotlightInstance != null) {
					spotlightInstance.SetGameSpotlight(aGameSpotlight);
				}

				return gameInstance;
			}
			return null;
		}
	#endregion

	#region Hud Extensions

		// -------------------------------------------------------------------------
		// Adding elements of type HUD.
		// -------------------------------------------------------------------------
		public static void AddHudExtension(IdElem.Val aUiElementId) {
			// Does the same as EnableHudExtension with true; only the log text differs.
			Logging.Hud("ADDING HUD ELEMENT: " + aUiElementId);
			HUD_GameToUnity.Instance().enableAdditional(aUiElementId, true);
		}

		// -------------------------------------------------------------------------
		// Disabling elements of type HUD.
		// -------------------------------------------------------------------------
		public static void EnableHudExtension(IdElem.Val aUiElementId, bool aSetting) {
			Logging.Hud("SETTING HUD ELEMENT: " + aUiElementId + (aSetting ? " ON" : " OFF"));
			HUD_GameToUnity.Instance().enableAdditional(aUiElementId, aSetting);
		}

		public static void EnableHudExtensionLayer(bool aSetting) {
			Logging.Hud("SETING HUD EXTENSION LAYER: "+(aSetting ? " ON" : " OFF"));
			HUD_GameToUnity.Instance().enableAdditionalsPanel(aSetting);
		}

		public static void LockHudExtension(IdElem.Val aUiElementId, bool aSetting) {
			Logging.Hud("HUD ELEMENT: " + aUiElementId + " " + (aSetting ? "LOCKED" : "UNLOCKED"));
			HUD_GameToUnity.Instance().lockAdditional(aUiElementId, aSetting);
		}
	#endregion

	#region Map System

		// ---------------------------------------------------------------------
		// Change the current map id
		// ---------------------------------------------------------------------
		public static void SetMap(string aFilename) {
			// The map file is resolved using the current directory and mission held in the global
			// info.
			MapManager.Instance().ChangeMap(Globals.g_pGlobalInfo.GetDirectorio(), Globals.g_pGlobalInfo.GetMision(), aFilename);
		}
	#endregion


	#region Video Player

		// -----------------------------------------------------------------------------------------
		// Play a video
		// -----------------------------------------------------------------------------------------
		// aFilename : Relative folder (from "Pack/Video/" folder) to video file. i.e: "BANDA_1/PORTUGUES/V_DOSSIER.webm"
		public static bool PlayVideo(string aFilename) {
            // True means only that a player instance existed and Play was requested, not that
            // playback started.
            if(GameVideoPlayer.Instance() != null) {
				GameVideoPlayer.Instance().Play(aFilename);
				return true;
			}

			return false;
		}

		// -----------------------------------------------------------------------------------------
		// Stop a video
		// -----------------------------------------------------------------------------------------
		public static bool StopVideo() {
            if(GameVideoPlayer.Instance() != null) {
				GameVideoPlayer.Instance().Stop();
				return true;
			}

			return false;
		}

		// -----------------------------------------------------------------------------------------
		// Check if a video is playing
		// -----------------------------------------------------------------------------------------
		public static bool IsPlayingVideo() {
            // The null test short-circuits, so IsPlaying is never called on a missing player.
            return GameVideoPlayer.Instance() != null && GameVideoPlayer.Instance().IsPlaying();
		}
    #endregion


    #region Intro Bitmap Code
        public static void SetIntroBitmap(CBitmapUnityTexture aTexture) {
            // A null texture passes null, which clears the overlay.
            Cinemascope.SetBitmapOverlay(aTexture != null ? aTexture.GetTexture() : null);
        }
    #endregion


    #region Notebook Code

        /// <summary>
        /// Works in two steps. If the app is not yet in manual mode, the first call only switches
        /// to it and returns, and the notebook is opened by a later call made once manual mode is
        /// active.
        /// </summary>
        public static void OpenNotebook(bool fromOriginalGameCode = false) {
            // If we are not in manual mode yet, only switch to it
            if (Globals.g_pGestorAplicacion.GetTipoModoActivo() != CGestorAplicacion.TModo.MODO_MANUAL) {
                // set manual mode before opening the book so that we can know if we are in manual when the book is open or not
                Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_MANUAL);
                return;
            }

            // Open the manual as a notebook
            Notebook notebook = GameUIManager.FetchNotebookScreen();
            // With fromOriginalGameCode false, nothing beyond the mode check happens here, because
            // UI-driven navigation is left to the notebook itself.
            if(notebook != null) {
                // Game-Open is called when changing notebook section ingame in the original game.
                // The deal here is that the original game calls the open/close functions every time a section changes ingame..
                // Since we're using the notebook to change and navigate sections now we have to differentiate between a code call and an UI action..
                if (fromOriginalGameCode) {
                    // These defaults (HUD origin and an empty section) are used when no global
                    // manual exists.
                    CManual.Origin lastOrigin = CManual.Origin.HUD;
                    string lastSection = "";
                    if (Globals.g_pManual != null && fromOriginalGameCode) {
                        lastOrigin = Globals.g_pManual.GetModeOrigin();
                        lastSection = Globals.g_pManual.GetModeSection ();
                    }
                    notebook.OnOpenNotebook(lastOrigin, lastSection);

                    // Suspend Inventory if were there when the notebook is opened..
                    if (Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior() == CGestorAplicacion.TModo.MODO_INVENTARIO) {
                        HUD_Inventory.Instance ().Suspend ();
                    }
                }
            }
        }

        /// <summary>
        /// Order matters. The previous mode is read after the section closes and before the request
        /// to return to it, and the inventory is resumed before that request so it is live when the
        /// mode switches back.
        /// </summary>
        public static void CloseNotebook() {
            Notebook notebook = GameUIManager.FetchNotebookScreen();
            if(notebook != null) {
                // Close current notebook section..
                notebook.OnCloseNotebook();
                CGestorAplicacion.TModo  anteriorModoActivo = Globals.g_pGestorAplicacion.GetTipoModoActivoAnterior();
                if(anteriorModoActivo == CGestorAplicacion.TModo.MODO_INVENTARIO) {
                    HUD_Inventory.Instance().Resume();
                }

                // Tell the app to exitthe manual mode..
                Globals.g_pGestorAplicacion.PeticionIrAModo(anteriorModoActivo);

                // Console UI cleanup runs only when a console interaction handler exists, and it
                // also requires the console HUD manager and the character handler instances to be
                // present.
                if (ConsoleInteractionHandler.Instance != null) {
                    HUD_ConsoleHUDManager.Instance.ResetAllUI();
                    ConsoleInteractionHandler.Instance.notebookOverlay.SetActive(false);
                    ConsoleCharacterHandler.Instance.dockedWheel.gameObject.SetActive(true);
                }
            }
        }
    #endregion

    #region PIP Functions

        // -----------------------------------------------------------------------------------------
        // Query if we should allow the current scenario to show the pip
        // -----------------------------------------------------------------------------------------
        public static bool AllowPip(int aScenario) {
            // 3D scenarios always allow the PIP. A 2D scenario allows it when no view is active
            // (index below zero), or when the map on screen is the one built from the scenario's
            // Y64 filename for the current directory and mission.
            if(Globals.g_pMundo.GetDescEscenario(aScenario).Is2D()) {
                // Only 2D scenarios will have pip..
                if(MapManager.Instance().GetActiveViewIndex() >= 0) {
                    int currentMap  = MapData.Instance().GetMapIndex();
                    int pipMapIndex = MapData.Instance().MapIdFromName(
                        Globals.g_pGlobalInfo.GetDirectorio(),
                        Globals.g_pGlobalInfo.GetMision(),
                        Globals.g_pMundo.GetGestorEscenarios().GetY64Filename(aScenario)
                    );
                    if(currentMap != pipMapIndex) {
                        // Don't allow the pip to sow another map in a 2D scenario if that map wasn't the one used for the scenario related to the pip..
                        return false;
                    }
                }
            }

			// Allow this pip type..
			return true;
		}

        // -----------------------------------------------------------------------------------------
        // Enable the PIP
        // -----------------------------------------------------------------------------------------
        public static void EnablePIP(int aScenario, TVector3 aPos, int aCameraIndex, float anInclination, float anAngle, float aZoom) {
            // Enable and Update pass the same PIP type and trailing uint.MaxValue argument, so a
            // change to one call should be mirrored in the other.
            PipManager.EnablePIP(PipManager.PipType.Game, aScenario, aPos, aCameraIndex, anInclination, anAngle, aZoom, uint.MaxValue);
		}

		// -----------------------------------------------------------------------------------------
		// Update the PIP
		// -----------------------------------------------------------------------------------------
		public static void UpdatePIP(int aScenario, TVector3 aPos, int aCameraIndex, float anInclination, float anAngle, float aZoom) {
            PipManager.UpdatePIP(PipManager.PipType.Game, aScenario, aPos, aCameraIndex, anInclination, anAngle, aZoom, uint.MaxValue);
		}

		// -----------------------------------------------------------------------------------------
		// Disable the PIP
		// -----------------------------------------------------------------------------------------
		public static void DisablePIP() {
            // Only the Game PIP type is disabled; other PIP types are left as they are.
            PipManager.DisablePIP(PipManager.PipType.Game);
		}
	#endregion


	#region Breadcrumb Code

		// -----------------------------------------------------------------------------------------
		//
        // Insert a breadcrumb into the Notebook ( no parameters start a new breadcrumb chain )
		//
		// -----------------------------------------------------------------------------------------
        //

		public static void BreadcrumbStartLevel(uint someFlags = 0) {
			// Replaces the whole mask rather than merging into it; the default of 0 marks every
			// crumb as uncollected.
			s_bufferedBreadCrumbFlags = someFlags;
		}

        /// <summary>
        /// Leaves the buffered mask untouched, so collected flags survive until the next
        /// BreadcrumbStartLevel.
        /// </summary>
        public static void BreadcrumbEndLevel() {
        }

		public static uint BreadcrumbBufferedFlags() {
			return s_bufferedBreadCrumbFlags;
		}

		public static bool HasCollectedBreadcrumb(int aCrumbIndex) {
            // Index 3 tests mask 8. The int shift count is taken modulo 32, so index 32 tests bit
            // 0 again.
            if ((s_bufferedBreadCrumbFlags & (1 << aCrumbIndex)) != 0)
				return true;
			else
				return false;
        }

		public static void SetCollectedBreadcrumb(int aCrumbIndex) {
			// Setting a bit that is already set changes nothing, so collecting the same crumb
			// twice is harmless.
			s_bufferedBreadCrumbFlags |= 1u << aCrumbIndex;
		}

		public static bool CollectedBreadcrumb(int aCrumbIndex, string aCrumbName) {
            // Acts only when the breadcrumb UI knows this name; otherwise it returns false and
            // leaves the mask unchanged.
            if(GameUIManager.FetchBreadcrumbUI().HasBreadcrumb(aCrumbName)) {
                GameUIManager.FetchBreadcrumbUI().ToggleUI(aCrumbName);
				// The bit is set after the UI toggle and before the mode change, so the tutorial
				// mode sees the crumb as collected.
				SetCollectedBreadcrumb(aCrumbIndex);

				// Open the briefing to force a save, we're in a situation where we know the player will wan't to know about what objective they completed..
				Globals.g_pGestorAplicacion.SetModo(CGestorAplicacion.TModo.MODO_TUTORIAL);

                return true;
            }

            return false;
        }
	#endregion

	#region Blocks Code
		// ---------------------------------------------------------------------
		// Change the block ID loaded
		// ---------------------------------------------------------------------
		public static void ChangeBlockEvent(uint anEventId) {
			// The event goes to every view index from zero up to View_Count, not only the active
			// view, so views that are not active stay in step.
			for(int i = 0; i < (int)MapView.CameraViews.View_Count; ++i) {
				// Forward the change block event to each view loaded..
				MapManager.Instance().GetView(i).SendChangeBlockEvent(anEventId);
			}
		}
	#endregion

}
