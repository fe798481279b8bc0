/// <summary>
/// Holds a joint state as a camera translation and rotation, and serves geometric data through
/// public getters that forward to protected accessors; as shown, each accessor returns a newly
/// constructed TVector3 or null, Init always returns RET_OK, IsOk always returns true, and Reset
/// and End change nothing.
/// </summary>
public class TEstadoJointVisor_Objetos3d
{
    public TVector3 vTraslacionCamara;
    /// <summary>
    /// Created with the object, so qRotacionCamara is not null after construction, and Reset leaves
    /// it as it is.
    /// </summary>
    public TQuaternion qRotacionCamara = new TQuaternion();

    public void Reset() { }
}

//-----------------------------------------------------------------------------

public class CInfoGeometrica_Objetos3d
{
    // --- gestión
    public int Init(uint uNumVertices, uint uNumJoints, bool bTieneNormales)
    { return Base.RET_OK; }
    public void End()
    { }
    public bool IsOk()
    { return (true); }

    // --- acceso a los datos estáticos
    public TVector3 GetVertice(uint uV)
    {
        return Vertice(uV);
    }
    public TVector3 GetNormal(uint uN)
    {
        return Normal(uN);
    }
    /// <summary>
    /// Always yields null because EstadoJoint ignores uJ, so callers must check the result before
    /// use.
    /// </summary>
    public TEstadoJointVisor_Objetos3d GetEstadoJoint(uint uJ)
    {
        return EstadoJoint(uJ);
    }
    public TVector3 GetMin()
    {
        return Min();
    }
    public TVector3 GetMax()
    {
        return Max();
    }

    // --- acceso "impropio" a los dato
    public TVector3 GetVertices()
    { return new TVector3(); }
    public TVector3 GetNormales()
    { return new TVector3(); }


    /// <summary>
    /// The index is neither checked nor used, so any uV, even one past the vertex count given to
    /// Init, yields a new vector.
    /// </summary>
    protected TVector3 Vertice(uint uV)
    { return new TVector3(); }
    protected TVector3 Normal(uint uN)
    { return new TVector3(); }
    protected TEstadoJointVisor_Objetos3d EstadoJoint(uint uJ)
    { return null; }
    protected TVector3 Min()
    { return new TVector3(); }
    protected TVector3 Max()
    { return new TVector3(); }
    
}
