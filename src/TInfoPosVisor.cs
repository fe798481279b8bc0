//-- Para guardar info (desde el VisorTest2d) de dónde tenías el zoom y la posición (con el ratón o no)
public class TInfoPosVisor
{
    public TVector2 vPos;
    public float fZoom;
}
