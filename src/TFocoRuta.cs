using Unity.Mathematics;
/// <summary>
/// Node of a light route. The visit counter is not saved and always starts at 0.
/// </summary>
public class TFocoNodo : ISavRWSerialise
{
    public TVector3 v3Pos;
    public uint uId;
    public uint uVisita;//contador para marcar durante la generación de las líneas
    public TFocoNodo()
    {
        uVisita = 0;
    }
    public int Serialise(ISavRW _pRW)
    {
        v3Pos = _pRW.savType(v3Pos);
        uId = _pRW.savType(uId);
        return Base.RET_OK;
    }
}

/// <summary>
/// Route segment between two nodes. Only the node ids are saved; n1 and n4 start null and must be
/// resolved from uId1 and uId4 after loading.
/// </summary>
public class TFocoSegmentoRuta : ISavRWSerialise
{
    public uint uId;
    public TFocoNodo n1;                  // Uno de sus dos nodos
    public TFocoNodo n4;                  // El otro de sus dos nodos

    public uint uId1;
    public uint uId4;



    public TVector2 r1;                  /// Radio en la esfera de radio la aguja del nodo 1
    public TVector2 r4;                  /// Radio en la esfera de radio la aguja del nodo 4
    public TFocoSegmentoRuta()
    {
    n1 = null;
        n4 = null;
    }
    public int Serialise(ISavRW _pRW)
{
    uId = _pRW.savType(uId);
    uId1 = _pRW.savType(uId1);
    uId4 = _pRW.savType(uId4);
    r1 = _pRW.savType(r1);
    r4 = _pRW.savType(r4);


    return Base.RET_OK;

}
}
