/*
 * Text node whose tokenizer Init only forwards to CMsb.Init and returns 0.
 */
using pint = System.Int32;
using UnityEngine;

public class CMsbText : CMsb
{
    public override int Init(CTokenizer pTokenizer, CGestorMacrosMsb pGestorMacrosMsb = null)
    {
        base.Init(pTokenizer, pGestorMacrosMsb);
        return 0;
    }
}
