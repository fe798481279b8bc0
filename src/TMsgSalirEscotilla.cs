/*
 * Message payload naming a bicho, with an error code that starts as RET_OK.
 */
using static Base;

public class TMsgSalirEscotilla {
    public CBicho pBicho;
    public int Error=RET_OK;
}
