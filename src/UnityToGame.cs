/*
 * A static bridge that lets Unity-side code drive and query the game's own objects kept in
 * Globals. It forwards key, virtual-key and UI-element presses to the event, input-mapping and
 * interface managers, and reads character health. It maps characters to their Unity GameObjects,
 * converts positions and angles into Unity space, gathers nearby interactable objects, and reads
 * or changes per-difficulty mission availability in the user profile. The public lists
 * ladderObjects and exceptionalObjects are scanned by the nearby-object searches and emptied by
 * StartLevel and EndLevel. Many methods return a default or do nothing when the global they need
 * is null.
 */
using UnityEngine;

public static class UnityToGame
{
    /// <summary>
    /// The key is passed to EvKeyDown as its integer code with fixed false and 0 arguments; nothing
    /// happens while the event manager is null.
    /// </summary>
    public static void SendKeyPress(Base.KEY aKey)
    {
        if (Globals.g_pGestorEventos != null)
        {
            Globals.g_pGestorEventos.EvKeyDown((int)aKey, false, 0);
        }
    }

    /// <summary>
    /// Keyboard status is refreshed before the event is generated, and only if the event manager
    /// exists. Without the application manager or its input mapper, nothing happens at all, not
    /// even the refresh.
    /// </summary>
    public static void SendVirtualKeyPress(TJVKey aKey)
    {
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetMapeadorInput() != null)
        {
            if (Globals.g_pGestorEventos != null)
            {
                Globals.g_pGestorEventos.UpdateKeyBoardStatusFromWindows();
            }

            Globals.g_pGestorAplicacion.GetMapeadorInput().GenerateJVKeyEvent(aKey);
        }
    }

    /// <summary>
    /// Same path as the single-key overload, but the whole array goes to the mapper in one
    /// GenerateJVKeyEvent call.
    /// </summary>
    public static void SendVirtualKeyPress(TJVKey[] someKeys)
    {
        if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetMapeadorInput() != null)
        {
            if (Globals.g_pGestorEventos != null)
            {
                Globals.g_pGestorEventos.UpdateKeyBoardStatusFromWindows();
            }

            Globals.g_pGestorAplicacion.GetMapeadorInput().GenerateJVKeyEvent(someKeys);
        }
    }

    /// <summary>
    /// Asks the game's Supra interface to treat the element as clicked through its
    /// additional-element check; it does nothing before g_pJuego exists.
    /// </summary>
    public static void SendUiElementPress(IdElem.Val aUiElementId)
    {
        if (Globals.g_pJuego != null)
        {
            Globals.g_pJuego.GetSupraInterfaz().ComprobarClickElementosAdicionales(aUiElementId);
        }
    }

    /// <summary>
    /// Returns 0 when the id has no character. Non-positive health becomes the sentinel -1 unless
    /// difficulty is 0 or the id is ID_WHISKY, which get 0. Example: a character at 0.0 health
    /// reads 0 at difficulty 0 but -1 at difficulty 1.
    /// </summary>
    public static float GetCharacterHealthPercentage(IdAliado.Val aCharacterId)
    {
        CBicho bicho = IdAliado.GetPunteroAliadoPorId(aCharacterId);
        float health = 0.0f;
        if (bicho != null)
        {
            health = bicho.GetPorcentajeVida();
            if (health <= 0.0f)
            {
                if (Dificultad.GetNivelDificultadActual() != 0u && aCharacterId != IdAliado.Val.ID_WHISKY)
                {
                    health = -1.0f;
                }
                else
                {
                    health = 0.0f;
                }
            }
        }
        return health;
    }

    public static bool IsCharacterDead(IdAliado.Val aCharacterId)
    {
        // Only the -1 sentinel counts as dead, so at difficulty 0, or for ID_WHISKY, a character
        // at zero health is never reported dead.
        return GetCharacterHealthPercentage(aCharacterId) < 0.0f;
    }

    public static CBicho GetOriginalGameObjectForPlayer(IdAliado.Val aPlayerId)
    {
        return IdAliado.GetPunteroAliadoPorId(aPlayerId);
    }

    /// <summary>
    /// Returns null when the id has no character or the character has no animator.
    /// </summary>
    public static GameObject GetUnityGameObjectForPlayer(IdAliado.Val aPlayerId)
    {
        CBicho bicho = GetOriginalGameObjectForPlayer(aPlayerId);
        if (bicho != null && bicho.GetAnimador() != null)
        {
            return bicho.GetAnimador().GetGameObject();
        }

        return null;
    }

    public static GameObject GetUnityGameObjectForPlayer(CBicho originalObject)
    {
        if (originalObject != null && originalObject.GetAnimador() != null)
        {
            return originalObject.GetAnimador().GetGameObject();
        }

        return null;
    }

    /// <summary>
    /// Results are appended, so callers clear the lists themselves. The creature radius starts at
    /// aSrcRadius and the fence and facade radii at 20. In a non-2D scenario, unless the source is
    /// diving, these become 45 and 5 and aSrcRadius is ignored. Fences are searched only for
    /// ID_COMANDO and facades only for ID_RATERO, and neither while the source is in FST_ENFACHADA.
    /// </summary>
    public static void AddOriginalGameObjectsToList(FastList<CBicho> anOutputListBicho, FastList<TVallaInteresante> anOutputListValla, FastList<TFachadaInteresante> anOutputListFachada,
        CBicho aSrcObject, float aSrcRadius)
    {
        if (Globals.g_pMundo != null)
        {
            float fachadaMaxDist = 20;
            float vallaMaxDist = 20;
            float maxDist = aSrcRadius;
            // g_pJuego and its selected world viewer are used without a null check, so this needs
            // a running game.
            if (!Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetDescEscenario().Is2D() &&
                aSrcObject.GetEstadoFisico() != CBicho.TEstadoFisico.FST_BUCEANDO)
            {
                // 3 * 15.0 gives 45, and 15.0 / 3.0 below gives 5.
                maxDist = 3 * 15.0f;
                vallaMaxDist = 15.0f / 3.0f;
                fachadaMaxDist = 15.0f / 3.0f;
            }
            // The same all-bits mask is passed for all three flag filters.
            Globals.g_pMundo.GetBichosInteresantesCercanos(anOutputListBicho, aSrcObject, maxDist, s_flags_all, s_flags_all, s_flags_all);
            if (aSrcObject.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA)
            {
                IdAliado.Val aliadoId = IdAliado.GetIdAliadoPorBicho(aSrcObject);
                if (aliadoId == IdAliado.Val.ID_COMANDO)
                {
                    Globals.g_pMundo.GetVallasInteresantesCercanas(anOutputListValla, aSrcObject.GetpDescPos(), aSrcObject.GetAngulo(), vallaMaxDist);
                }
                else if (aliadoId == IdAliado.Val.ID_RATERO)
                {
                    Globals.g_pMundo.GetFachadasInteresantesCercanas(anOutputListFachada, aSrcObject.GetpDescPos(), aSrcObject.GetAngulo(), fachadaMaxDist);
                }
            }
        }
    }

    /// <summary>
    /// Results are appended. A candidate must be in ladderObjects, have flag 4 or 8, and share the
    /// source's scenario. It is kept when its top or bottom point lies within half of nearByRadius.
    /// Example: nearByRadius 10 accepts points closer than 5.
    /// </summary>
    public static void GetLaddersNearby(FastList<CBicho> anOutputList, CBicho aSrcObject, float aSrcRadius, float nearByRadius)
    {
        // && binds tighter than ||, so scenario 11 always returns early, while scenario 10 returns
        // early only on mission "RY". Both checks use the selected character, not aSrcObject.
        if (MiscConsolas.Pri_GetBichoSeleccionado().m_nEscenario == 11 ||
            MiscConsolas.Pri_GetBichoSeleccionado().m_nEscenario == 10 && Globals.g_pGlobalInfo.GetMision() == "RY"
           )
        {
            return;
        }

        for (int i = 0; i < ladderObjects.Count; i++)
        {
            CBicho ladderObj = ladderObjects._items[i];
            if (ladderObj.FlagsYippee_IsSet(4u) || ladderObj.FlagsYippee_IsSet(8u))
            {
                if (ladderObj.m_nEscenario == aSrcObject.m_nEscenario)
                {
                    TInfoEscala ladderInfo = null;
                    TInfoGancho ropeInfo = null;
                    TInfoAccesoEscala accessInfo = null;
                    ropeInfo = ladderObj.GetInfoEspecial() as TInfoGancho;
                    ladderInfo = ladderObj.GetInfoEspecial() as TInfoEscala;
                    accessInfo = ladderObj.GetInfoEspecial() as TInfoAccesoEscala;
                    // 1000 is the fallback distance, so an object with none of the three info
                    // kinds is kept only when nearByRadius exceeds 2000.
                    float distAlto = 1000.0f;
                    float distBajo = 1000.0f;
                    if (ropeInfo != null)
                    {
                        // A rope is considered only when it hangs from something: a hook, a fence
                        // or a window.
                        if (!ropeInfo.bEstaColgado && !ropeInfo.bEstaColgadoAValla && !ropeInfo.EstaColgadoAVentana())
                        {
                            continue;
                        }
                        distAlto = GlobalMembers.DistVector(ropeInfo.PuntoAlto, aSrcObject.m_DescPos.Posicion);
                        distBajo = GlobalMembers.DistVector(ropeInfo.PuntoBajo, aSrcObject.m_DescPos.Posicion);
                    }

                    if (ladderInfo != null)
                    {
                        distAlto = GlobalMembers.DistVector(ladderInfo.PuntoAlto, aSrcObject.m_DescPos.Posicion);
                        distBajo = GlobalMembers.DistVector(ladderInfo.PuntoBajo, aSrcObject.m_DescPos.Posicion);
                    }

                    // Access info sets only the top distance, so for these objects distBajo can
                    // still hold a value from an earlier branch or the 1000 fallback.
                    if (accessInfo != null)
                    {
                        distAlto = GlobalMembers.DistVector(accessInfo.posicion, aSrcObject.m_DescPos.Posicion);
                    }

                    if (distAlto < nearByRadius / 2.0f || distBajo < nearByRadius / 2.0f)
                    {
                        anOutputList.Add(ladderObj);
                    }
                }
            }
        }
    }

    /// <summary>
    /// All 32 bits set, so the world's flag filters accept every kind of creature.
    /// </summary>
    static readonly CFlags s_flags_all = new CFlags(0xffffffffu);
    /// <summary>
    /// One iterator instance is shared by every call of GetWindowsOnMyWall; Set before the loop and
    /// End after it bracket each use.
    /// </summary>
    private static CLinkedListPtrIterator<CBicho> s_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

    /// <summary>
    /// Returns at once unless the source is on a facade. It then walks every creature in the
    /// world's real list. Objects with flag 16 are treated as windows, and their info is cast to
    /// TInfoVentana. A window is appended when it belongs to the source's facade, is not blocked,
    /// and lies within 45 original units.
    /// </summary>
    public static void GetWindowsOnMyWall(FastList<CBicho> anOutputList, CBicho aSrcObject)
    {
        if (aSrcObject.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ENFACHADA)
        {
            return;
        }
        CLinkedListPtr<CBicho> cBichos = Globals.g_pMundo.GetListaBichos().m_ListaReal;
        uint aSrcFachadaId = aSrcObject.GetFachadaEnLaQueEsta().GetId();
        TVector3 originalPos = aSrcObject.m_DescPos.Posicion;
        s_CBicho_Iter.Set(cBichos, true);
        while (!s_CBicho_Iter.IsAtEnd)
        {
            // The explicit conversion yields the iterator's current element.
            CBicho pCBicho = (CBicho)s_CBicho_Iter;
            if (pCBicho.FlagsYippee_IsSet(16u))
            {
                TInfoVentana ventanaInfo = (TInfoVentana)pCBicho.GetInfoEspecial();
                if (ventanaInfo.iIdFachadaAsociada == aSrcFachadaId && !ventanaInfo.bBloqueado &&
                    GlobalMembers.DistVector(pCBicho.m_DescPos.Posicion, originalPos) < 3 * 15.0f)
                {
                    anOutputList.Add(pCBicho);
                }
            }
            // The iterator must advance on every pass, including non-windows, or the loop would
            // never reach the end.
            s_CBicho_Iter++;
        }
        s_CBicho_Iter.End();
    }

    //Used for exceptional bichos like massive objects that will be visible very far away like zodiac or etc
    public static void FindExceptionalObjects(FastList<CBicho> anOutputList, CBicho aSrcObject, float aSrcRadius)
    {
        // Each object faces two independent tests. On the PT map, flag-2 objects whose ladder top
        // is within 45 original units of the source are added. Flag-1 objects in the selected
        // character's scenario are added when within aSrcRadius in Unity world space. An object
        // passing both tests is appended twice.
        if (Globals.g_pMundo != null)
        {
            bool is_pt = MapData.Instance().GetMapID() == MapData.MapID.PT;
            Vector3 pos = GetUnityPos(aSrcObject);
            // The scenario filter uses the selected character, not aSrcObject.
            int escena_id = MiscConsolas.Pri_GetBichoSeleccionado().m_nEscenario;
            float world_scale = OriginalGame.Instance().m_worldScale;
            Transform world_transform = World.Instance().transform;

            for (int i = 0; i < exceptionalObjects.Count; i++)
            {
                CBicho originalBicho = exceptionalObjects._items[i];
                if (is_pt && originalBicho.FlagsYippee_IsSet(2u) &&
                    GlobalMembers.DistVector(((TInfoEscala)originalBicho.GetInfoEspecial()).PuntoAlto, aSrcObject.m_DescPos.Posicion) < 3 * 15.0f)
                {
                    anOutputList.Add(originalBicho);
                }
                if (originalBicho.m_nEscenario == escena_id && originalBicho.FlagsYippee_IsSet(1u))
                {
                    TVector3 tBicho_pos = originalBicho.m_DescPos.Posicion;
                    // This is the same conversion as GetUnityPos: swap y and z, scale, then
                    // transform. The scale and transform are read once before the loop instead of
                    // per object.
                    Vector3 bicho_pos = new Vector3(tBicho_pos.x * world_scale, tBicho_pos.z * world_scale, tBicho_pos.y * world_scale);
                    bicho_pos = world_transform.TransformPoint(bicho_pos);
                    if (Vector3.Distance(pos, bicho_pos) <= aSrcRadius)
                    {
                        // Objects tokened "ZODIAK" count only while drawable; every other token
                        // passes.
                        if (originalBicho.GetToken() != "ZODIAK" || originalBicho.GetPintable())
                        {
                            anOutputList.Add(originalBicho);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The game's z axis is up, so y and z swap before scaling into the world's local space.
    /// Example: (1, 2, 3) at scale 0.5 becomes local (0.5, 1.5, 1), then the World transform takes
    /// it into world space.
    /// </summary>
    public static Vector3 GetUnityPos(CBicho aBicho)
    {
        TVector3 localSpaceOriginalPos = aBicho.m_DescPos.Posicion;
        Vector3 localSpaceUnityPos = new Vector3(localSpaceOriginalPos.x, localSpaceOriginalPos.z, localSpaceOriginalPos.y);
        localSpaceUnityPos *= OriginalGame.Instance().m_worldScale;
        Vector3 worldSpaceUnityPos = World.Instance().transform.TransformPoint(localSpaceUnityPos);

        return worldSpaceUnityPos;
    }

    /// <summary>
    /// Same conversion as the CBicho overload, for a bare vector.
    /// </summary>
    public static Vector3 GetUnityPos(TVector3 originalVector3)
    {
        TVector3 localSpaceOriginalPos = originalVector3;
        Vector3 localSpaceUnityPos = new Vector3(localSpaceOriginalPos.x, localSpaceOriginalPos.z, localSpaceOriginalPos.y);
        localSpaceUnityPos *= OriginalGame.Instance().m_worldScale;
        Vector3 worldSpaceUnityPos = World.Instance().transform.TransformPoint(localSpaceUnityPos);

        return worldSpaceUnityPos;
    }

    /// <summary>
    /// Yields a pure Y rotation of 90 + 360 - degrees, which reverses the turning direction and
    /// offsets it by 90. Example: 90 degrees gives 360, and 0 gives 450, which is the same as 90.
    /// </summary>
    public static Vector3 GetUnityEulerRot(TAngulo angulo)
    {
        float degrees = angulo.GetGrados();
        return new Vector3(0.0f, 90.0f + (360.0f - degrees), 0.0f);
    }

    /// <summary>
    /// Only the x and y components feed MakeAngulo; z plays no part, so the result is the same yaw
    /// formula as above.
    /// </summary>
    public static Vector3 GetUnityEulerRot(TVector3 direction)
    {
        TAngulo angulo = GlobalMembers.MakeAngulo(direction.x, direction.y);
        float degrees = angulo.GetGrados();
        return new Vector3(0.0f, 90.0f + (360.0f - degrees), 0.0f);
    }

    /// <summary>
    /// -1 means the current difficulty option. A mission is unlocked only when its availability for
    /// that level is exactly 1. A missing profile or a mission absent from the profile counts as
    /// locked.
    /// </summary>
    public static bool IsLevelLocked(string aDirectory, string aMission, int aDifficultyLevel = -1)
    {
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }

        CUserPerfil perfil = Globals.g_pGlobalInfo.GetUserPerfil();
        if (perfil != null)
        {
            CUserPerfil.CInfoMision cInfoMision = perfil.GetMisionByName(aMission, aDirectory);
            if (cInfoMision != null)
            {
                return cInfoMision.GetDisponibilidad((uint)aDifficultyLevel) != 1;
            }
        }

        return true;
    }

    /// <summary>
    /// Counts, in campaign order, the missions IsLevelLocked reports open at the given difficulty;
    /// it returns 0 when there is no user profile.
    /// </summary>
    public static int GetNumberOfLevelsAvailable(int aDifficultyLevel = -1)
    {
        int cnt = 0;
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }
        if (Globals.g_pGlobalInfo.GetUserPerfil() != null)
        {
            CCampaign camp = Globals.g_pGestorAplicacion.GetCampaign();
            int numMisiones = camp.GetNumMisiones();
            for (int i = 0; i < numMisiones; i++)
            {
                CCampaign.TInfoMision infoMision = camp.GetInfoMision(i);
                if (!IsLevelLocked(infoMision.m_sDirectorio, infoMision.m_sMision, aDifficultyLevel))
                {
                    cnt++;
                }
            }
        }
        return cnt;
    }

    /// <summary>
    /// Sets availability 1 for one difficulty. It does nothing when the profile or the mission is
    /// missing, and unlike ResetAllLevels it does not call g_pPerfiles.Save.
    /// </summary>
    public static void UnlockLevel(string aDirectory, string aMission, int aDifficultyLevel = -1)
    {
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }

        CUserPerfil pPerfil = Globals.g_pGlobalInfo.GetUserPerfil();
        if (pPerfil != null)
        {
            CUserPerfil.CInfoMision cInfoMision = pPerfil.GetMisionByName(aMission, aDirectory);
            if (cInfoMision != null)
            {
                cInfoMision.SetDisponibilidad((uint)aDifficultyLevel, 1);
            }
        }
    }

    /// <summary>
    /// Missions the profile already holds get availability 1 at the chosen difficulty. Missions it
    /// lacks are created through CrearMision with 1, a call that takes no difficulty argument.
    /// </summary>
    public static void UnlockAllLevels(int aDifficultyLevel = -1)
    {
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }

        CUserPerfil pPerfil = Globals.g_pGlobalInfo.GetUserPerfil();
        if (pPerfil != null)
        {
            CCampaign camp = Globals.g_pGestorAplicacion.GetCampaign();
            for (int i = 0; i < camp.GetNumMisiones(); i++)
            {
                CCampaign.TInfoMision cInfoMision = camp.GetInfoMision(i);
                CUserPerfil.CInfoMision perfilMision = pPerfil.GetMisionByName(cInfoMision.m_sMision, cInfoMision.m_sDirectorio);
                if (perfilMision != null)
                {
                    perfilMision.SetDisponibilidad((uint)aDifficultyLevel, 1);
                }
                else
                {
                    pPerfil.CrearMision(cInfoMision.m_sDirectorio, cInfoMision.m_sMision, 1);
                }
            }
        }
    }

    /// <summary>
    /// At the chosen difficulty, the first campaign mission becomes available and every other
    /// becomes 0. Missions absent from the profile are skipped. Profiles are saved even when no
    /// user profile exists.
    /// </summary>
    public static void ResetAllLevels(int aDifficultyLevel = -1)
    {
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }

        CUserPerfil pPerfil = Globals.g_pGlobalInfo.GetUserPerfil();
        if (pPerfil != null)
        {
            CCampaign camp = Globals.g_pGestorAplicacion.GetCampaign();
            for (int i = 0; i < camp.GetNumMisiones(); i++)
            {
                CCampaign.TInfoMision cInfoMision = camp.GetInfoMision(i);
                CUserPerfil.CInfoMision perfilMision = pPerfil.GetMisionByName(cInfoMision.m_sMision, cInfoMision.m_sDirectorio);
                if (perfilMision != null)
                {
                    perfilMision.SetDisponibilidad((uint)aDifficultyLevel, i == 0 ? 1 : 0);
                }
            }
        }

        Globals.g_pPerfiles.Save();
    }

    /// <summary>
    /// Level 1 picks the "DIFN" key and 2 picks "DIFD". Any other value, including 0, falls back to
    /// "DIFF". The key is resolved through the global string manager.
    /// </summary>
    public static string GetDifficultyString(int aDifficultyLevel = -1)
    {
        if (aDifficultyLevel == -1)
        {
            aDifficultyLevel = OriginalGameOptions.Difficulty;
        }

        string difficultyCode = "DIFF";
        if (aDifficultyLevel == 1)
        {
            difficultyCode = "DIFN";
        }
        else if (aDifficultyLevel == 2)
        {
            difficultyCode = "DIFD";
        }
        return Globals.g_pGestorStrGlobal.FindString(difficultyCode);
    }

    public static void StartLevel()
    {
        EndLevel(); //Call at the start as well, so in case any error was made in the game ending we can recover now
    }

    /// <summary>
    /// Emptying both lists means the ladder and exceptional-object searches find nothing until the
    /// lists are filled again.
    /// </summary>
    public static void EndLevel()
    {
        ladderObjects.Clear();
        exceptionalObjects.Clear();
    }

    /// <summary>
    /// Both lists are public and shared by every caller. FindExceptionalObjects scans the first and
    /// GetLaddersNearby the second.
    /// </summary>
    public static FastList<CBicho> exceptionalObjects = new FastList<CBicho>();
    public static FastList<CBicho> ladderObjects = new FastList<CBicho>();
}
