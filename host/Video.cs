// The start's part for the first scene's intro: GameVideoPlayer as the scene holds it, with the
// scene's list of the intro movies that MainMenu plays. The movies are art that is not here: each
// is a blank clip a second long.
using UnityEngine;
using UnityEngine.Video;

public static partial class Program
{
    // The intro movies: the name MainMenu plays each under, and its asset's name.
    static readonly string[,] s_introMovies =
    {
        { "QuatetroLogo", "QuatetroLogo" },
        { "NorlaroLogo", "NorlaroLogo" },
        { "GaldaVia", "GaldaVia" },
        { "RalleliaLogo", "RalleliaLogo" },
        { "DATA\\WOFIP\\DATALE00.POP", "DATALE00.pop" },
    };

    public static void IntroVideo()
    {
        GameVideoPlayer player = new GameObject("GameVideoPlayer").AddComponent<GameVideoPlayer>();
        player.m_videos = new GameVideoPlayer.VidoeLookup[s_introMovies.GetLength(0)];
        for (int i = 0; i < player.m_videos.Length; i++)
        {
            player.m_videos[i] = new GameVideoPlayer.VidoeLookup
            {
                m_gameName = s_introMovies[i, 0],
                m_assetName = s_introMovies[i, 1],
                m_clip = new VideoClip { name = s_introMovies[i, 1], length = 1.0 },
                m_tracks = new GameVideoPlayer.Track[0],
            };
        }
    }
}
