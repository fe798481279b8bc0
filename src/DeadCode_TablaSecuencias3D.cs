/// <summary>
/// Looks up a 3D sequence id from a text token by scanning a fixed table of id/name pairs in order.
/// The table holds face sequences between a first and a last marker entry.
/// </summary>
public class TTablaSecuencia3D
{
	public int           idSec3D;
    public readonly string szNombre;
    
	public TTablaSecuencia3D( TIdSecuencia3D aSeq, string aName )
	{
        idSec3D = (int)aSeq;
        szNombre = aName;
    }
}

public class TablaSecuencias3D
{
	/// <summary>
	/// Entry order matters: the lookup compares by position, and the final unnamed IDS_ULTIMA entry
	/// serves only as the fallback.
	/// </summary>
	private static TTablaSecuencia3D[] EST_Secuencias3D = new TTablaSecuencia3D[] {
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_PRIMERA       , ""),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARACOMANDO , "CARACOMANDO"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARAARTIFICIERO , "CARAARTIFICIERO"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARAFRANCOTIRADOR , "CARAFRANCOTIRADOR"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARACONDUCTOR , "CARACONDUCTOR"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARALANCHERO , "CARALANCHERO"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARAESPIA , "CARAESPIA"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARANATACHA , "CARANATACHA"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARARATERO , "CARARATERO"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARAWHISKY , "CARAWHISKY"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARAWILSON , "CARAWILSON"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_CARACALAVERA , "CARACALAVERA"),
        new TTablaSecuencia3D( TIdSecuencia3D.IDS_ULTIMA        , null),
    };

    public static int GetIdSecuencia3DPorToken(string szElem)
    {
        int i = 0;
        
        // The bound 12 covers indices 0 to 11, IDS_PRIMERA through CARACALAVERA, so IDS_ULTIMA at
        // index 12 is never compared.
        for(; i < 12; i++)
        {
            if(Base.strcmp(szElem, EST_Secuencias3D[i].szNombre) == 0)
                break;
        }
        // With no match, i has run to 12 and an unknown token yields IDS_ULTIMA's id; "CARAWILSON"
        // breaks at 10 and returns IDS_CARAWILSON.
        return EST_Secuencias3D[i].idSec3D;
    }
};
