/// <summary>
/// One connection of a facade path: the destination facade, whether the crossing uses the change
/// animation, and the crossing points on the source and destination facade that
/// FachadaPathOptimizer fills. Serialise handles these four fields in a fixed order.
/// </summary>
public class TLinkInterFachadas : ISavRWSerialise
{
    public CFachada pDestFachada;
    public bool bAnimCambioFachada;
    public TVector3 vec3ConexionFachadaFuente;
    public TVector3 vec3ConexionFachadaDestino;

    public int Serialise(ISavRW _pRW)
    {
        pDestFachada = _pRW.savPtr(pDestFachada);
        bAnimCambioFachada = _pRW.savType(bAnimCambioFachada);
        vec3ConexionFachadaFuente = _pRW.savType(vec3ConexionFachadaFuente);
        vec3ConexionFachadaDestino = _pRW.savType(vec3ConexionFachadaDestino);
        return 0;
    }

    public TLinkInterFachadas() //constructor
    {
        pDestFachada = null;
        vec3ConexionFachadaFuente = TVector3.Zero;
        vec3ConexionFachadaDestino = TVector3.Zero;
    }
}
