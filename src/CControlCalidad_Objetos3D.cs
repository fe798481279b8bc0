/// <summary>
/// Frame timing is accepted and ignored.
/// </summary>
public class CControlCalidad_Objetos3d
{
    public CControlCalidad_Objetos3d() { }
    public void SetTiempoUltimoFrame(float fTime){ }
}
