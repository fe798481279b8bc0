/// <summary>
/// Plain record of a questioning character, a question value and whether its answer is known.
/// </summary>
public class TPreguntaInterrogatorio
{
    public CBicho pBichoQuePregunta;

    public uint FLIPregunta;

    public bool bConozcoLaRespuesta;

    public TPreguntaInterrogatorio()
    {
    }
}
