/// <summary>
/// Maps each ally id to its shooting range type through a fixed table. The lookup falls back to
/// TA_COMANDO for any id not in the table.
/// </summary>
public class TAlcanceSegunAliado
{
    public IdAliado.Val Id;
    public TShootAliado Alcance;
}
public class AlcancesAliados
{
    private static TAlcanceSegunAliado[] saAlcanceSegunAliado = new TAlcanceSegunAliado[]
    {
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_COMANDO, Alcance = TShootAliado.TA_COMANDO},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_FRANCOTIRADOR, Alcance = TShootAliado.TA_FRANCOTIRADOR},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_CONDUCTOR, Alcance = TShootAliado.TA_CONDUCTOR},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_ARTIFICIERO, Alcance = TShootAliado.TA_ARTIFICIERO},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_ESPIA, Alcance = TShootAliado.TA_ESPIA},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_LANCHERO, Alcance = TShootAliado.TA_LANCHERO},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_NATACHA, Alcance = TShootAliado.TA_NATACHA},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_RATERO, Alcance = TShootAliado.TA_RATERO},
        new TAlcanceSegunAliado(){ Id = IdAliado.Val.ID_CHUSMA, Alcance = TShootAliado.TA_CHUSMA}
    };

    /// <summary>
    /// Searches the table in order and returns the first match. Setting i to nAliados ends the loop
    /// early. An unlisted id keeps the default TA_COMANDO, which is the same result as ID_COMANDO
    /// gets, so the two cases cannot be told apart.
    /// </summary>
    public static TShootAliado GetAlcancePorAliado(IdAliado.Val IdAliado)
    {
        TShootAliado retVal = TShootAliado.TA_COMANDO;
        int nAliados = saAlcanceSegunAliado.Length;
        for (int i = 0; i < nAliados; i++)
            if(IdAliado == saAlcanceSegunAliado[i].Id)
            {
                retVal = saAlcanceSegunAliado[i].Alcance;
                i = nAliados;
            }

        return retVal;
    }
}
