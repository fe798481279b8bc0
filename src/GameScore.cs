//----------------------------------------------------------------------------------------
internal class GameScore
{
    //----------------------------------------------------------------------------------------
    public GameScore()
    {
        // -1 in the time fields marks a score with no time set, and the subclasses overwrite these
        // fields.
        m_hours = m_minutes = m_seconds = -1;
    }

    //----------------------------------------------------------------------------------------
    public bool IsValid()
    {
        // Only hours are checked. GameScoreIngame always sets them, while GameScoreFrontend sets
        // them only for a difficulty its switch handles, so an unhandled difficulty leaves the
        // score invalid.
        return m_hours != -1;
    }

    // variables.
    public int m_missionTime;
    /// <summary>
    /// Each points field holds one scoring category; the in-game subclass fills them from the live
    /// score and the frontend subclass from the saved mission profile.
    /// </summary>
    public int m_secondObjectives;
    public int m_neutralizedEnemies;
    public int m_neutralizedEnemiesNotShot;
    public int m_neutralizedEnemiesNotKilled;
    public int m_notInjured;
    public int m_notDetected;
    public int m_visitedAreas;
    public int m_merit;

    public int m_hours;
    public int m_minutes;
    public int m_seconds;
    public int m_difficulty;
    /// <summary>
    /// In-game this is the number of game loads; in the frontend it is read from the loads record
    /// for the chosen difficulty.
    /// </summary>
    public int m_loadedCount;
}

//----------------------------------------------------------------------------------------
internal class GameScoreIngame : GameScore
{
    public GameScoreIngame()
        : base()
    {
        // Difficulty is taken from the options when the object is built and is not updated
        // afterwards.
        m_difficulty = OriginalGameOptions.Difficulty;
        CScore score = Globals.g_pMundo.GetIntendencia().GetScore();
        uint iCategoria = 0;
        uint ulCentesimas = 0;
        uint ulMilesimas = 0;
        // The first, second and third out values become hours, minutes and seconds below; the
        // zeros remain if the call does not set them.
        score.GetTiempoDeJuego(ref iCategoria, ref ulCentesimas, ref ulMilesimas);

        // Each points field takes the matching average getter from the current world's score.
        m_missionTime = score.GetMediaTiempoEmpleado();
        m_secondObjectives = score.GetMediaObjetivosSecundariosConseguidos();
        m_neutralizedEnemies = score.GetMediaEnemigosNeutralizados();
        m_neutralizedEnemiesNotShot = score.GetMediaEnemigosSinDisparar();
        m_neutralizedEnemiesNotKilled = score.GetMediaEnemigosSinMatar();
        m_notInjured = score.GetMediaDanoRecibido();
        m_notDetected = score.GetMediaVecesVisto();
        m_visitedAreas = score.GetMediaEscenariosVisitados();
        m_merit = score.GetMediaMerito();
        // The uint is cast to int, so a count above int.MaxValue would turn negative.
        m_loadedCount = (int)score.GetNumCargasDePartida();

        m_hours = (int)iCategoria;
        m_minutes = (int)ulCentesimas;
        m_seconds = (int)ulMilesimas;
    }
}

//----------------------------------------------------------------------------------------
internal class GameScoreFrontend : GameScore
{
    public GameScoreFrontend()
        : base()
    {
        // The current mission's saved record is looked up by name and directory, and the result is
        // not null-checked, so the profile must contain it.
        CUserPerfil.CInfoMision infoMision = Globals.g_pGlobalInfo.GetUserPerfil().GetMisionByName(Globals.g_pJuego.GetNomMisionActualString(), Globals.g_pJuego.GetDirMisionActualString());
        m_difficulty = OriginalGameOptions.Difficulty;
        // NORMAL reads the Facil columns, HARD the Normal columns and VERY_HARD the Dificil
        // columns. Any other difficulty matches no case, which leaves points at 0 and time at -1,
        // so IsValid returns false.
        switch ((GameDifficulty)m_difficulty)
        {
            case GameDifficulty.NORMAL:
                m_missionTime = infoMision.m_InfoPuntosTiempo.iPuntosFacil;
                m_secondObjectives = infoMision.m_InfoPuntosObjSec.iPuntosFacil;
                m_neutralizedEnemies = infoMision.m_InfoPuntosEnNeut.iPuntosFacil;
                m_neutralizedEnemiesNotShot = infoMision.m_InfoPuntosEnSinD.iPuntosFacil;
                m_neutralizedEnemiesNotKilled = infoMision.m_InfoPuntosEnSinM.iPuntosFacil;
                m_notInjured = infoMision.m_InfoPuntosHerido.iPuntosFacil;
                m_notDetected = infoMision.m_InfoPuntosNoDete.iPuntosFacil;
                m_visitedAreas = infoMision.m_InfoPuntosEscVis.iPuntosFacil;
                m_merit = infoMision.m_InfoPuntos.iPuntosFacil;
                m_loadedCount = infoMision.m_InfoPuntosVecCar.iPuntosFacil;
                // The time comes from the same difficulty column as the points above.
                m_hours = infoMision.m_TiempoFacil.iHoras;
                m_minutes = infoMision.m_TiempoFacil.iMinutos;
                m_seconds = infoMision.m_TiempoFacil.iSegundos;
                break;
            case GameDifficulty.HARD:
                m_missionTime = infoMision.m_InfoPuntosTiempo.iPuntosNormal;
                m_secondObjectives = infoMision.m_InfoPuntosObjSec.iPuntosNormal;
                m_neutralizedEnemies = infoMision.m_InfoPuntosEnNeut.iPuntosNormal;
                m_neutralizedEnemiesNotShot = infoMision.m_InfoPuntosEnSinD.iPuntosNormal;
                m_neutralizedEnemiesNotKilled = infoMision.m_InfoPuntosEnSinM.iPuntosNormal;
                m_notInjured = infoMision.m_InfoPuntosHerido.iPuntosNormal;
                m_notDetected = infoMision.m_InfoPuntosNoDete.iPuntosNormal;
                m_visitedAreas = infoMision.m_InfoPuntosEscVis.iPuntosNormal;
                m_merit = infoMision.m_InfoPuntos.iPuntosNormal;
                m_loadedCount = infoMision.m_InfoPuntosVecCar.iPuntosNormal;
                // The HARD case takes its time from the Normal record, matching its points
                // columns.
                m_hours = infoMision.m_TiempoNormal.iHoras;
                m_minutes = infoMision.m_TiempoNormal.iMinutos;
                m_seconds = infoMision.m_TiempoNormal.iSegundos;
                break;
            case GameDifficulty.VERY_HARD:
                m_missionTime = infoMision.m_InfoPuntosTiempo.iPuntosDificil;
                m_secondObjectives = infoMision.m_InfoPuntosObjSec.iPuntosDificil;
                m_neutralizedEnemies = infoMision.m_InfoPuntosEnNeut.iPuntosDificil;
                m_neutralizedEnemiesNotShot = infoMision.m_InfoPuntosEnSinD.iPuntosDificil;
                m_neutralizedEnemiesNotKilled = infoMision.m_InfoPuntosEnSinM.iPuntosDificil;
                m_notInjured = infoMision.m_InfoPuntosHerido.iPuntosDificil;
                m_notDetected = infoMision.m_InfoPuntosNoDete.iPuntosDificil;
                m_visitedAreas = infoMision.m_InfoPuntosEscVis.iPuntosDificil;
                m_merit = infoMision.m_InfoPuntos.iPuntosDificil;
                m_loadedCount = infoMision.m_InfoPuntosVecCar.iPuntosDificil;
                // The VERY_HARD case takes its time from the Dificil record, matching its points
                // columns.
                m_hours = infoMision.m_TiempoDificil.iHoras;
                m_minutes = infoMision.m_TiempoDificil.iMinutos;
                m_seconds = infoMision.m_TiempoDificil.iSegundos;
                break;
        }
    }
}
