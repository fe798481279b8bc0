/// <summary>
/// Camera for a 3D background that keeps no state. It always reports itself ready and unchanged,
/// with zero rotation, tilt and pivot, and it ignores Init, End, UpdateCamara and
/// SetTransformacion.
/// </summary>
public class CCamaraFondo3d {
    public CCamaraFondo3d() {
    }

    public void Init(CFondo3d pFondo3d) {
    }
    public void End() {
    }

    public bool IsOk() {
        return true;
    }

    // GET / SET

    public TAngulo GetGiro() {
        return TAngulo.c_ZeroAng;
    }
    public TAngulo GetInclinacion() {
        return TAngulo.c_ZeroAng;
    }
    public TVector2 GetPivote() {
        return TVector2.Zero;
    }
    public bool HasChanged() {
        return false;
    }

    // CCamaraFondo3d

    // Actualiza la posicion de la camara y el zoom
    public void UpdateCamara() {
    }

    // transformacion
    public void SetTransformacion(TAngulo giro, TAngulo inclinacion, TVector2 vPivote) {
    }
}
