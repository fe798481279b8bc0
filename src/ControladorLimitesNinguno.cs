/// <summary>
/// Computes a new viewer state of zoom and top-left position from user input, applying no clamping
/// of its own to the resulting values.
/// </summary>
public static class ControladorLimitesNinguno {
    public static TInfoPosVisor ELN_UserScroll(TVector2 vPosActual, float fZoomActual, TVector2 vScroll) {
        TInfoPosVisor tInfoPosVisorController = new TInfoPosVisor();
        tInfoPosVisorController.fZoom = fZoomActual;
        // The zoom is kept and the scroll offset is added per axis, so position (10, 5) with
        // scroll (3, -2) gives (13, 3).
        tInfoPosVisorController.vPos.x = vPosActual.x + vScroll.x;
        tInfoPosVisorController.vPos.y = vPosActual.y + vScroll.y;
        return tInfoPosVisorController;
    }

    public static TInfoPosVisor ELN_UserZoom(TVector2 vPosActual, float fZoomActual, TVectorI2 vSizeVisorPixel, TVector2 vPosCenterDeseada, float fZoomDeseado) {
        TInfoPosVisor tInfoPosVisorController = new TInfoPosVisor();
        tInfoPosVisorController.fZoom = fZoomDeseado;
        TVector2 vPosLeftUp = default(TVector2);
        // fZoom is assigned before this call because the top-left corner is derived from the
        // desired center using the new zoom and the viewer's pixel size.
        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosLeftUp, vPosCenterDeseada, tInfoPosVisorController.fZoom, vSizeVisorPixel);
        tInfoPosVisorController.vPos = vPosLeftUp;
        return tInfoPosVisorController;
    }

    public static TInfoPosVisor ELN_Goto(TVectorI2 vSizeVisorPixel, TVector2 vPosCenterDeseada, float fZoomDeseado) {
        TInfoPosVisor tInfoPosVisorController = new TInfoPosVisor();
        tInfoPosVisorController.fZoom = fZoomDeseado;
        TVector2 vPosLeftUp = default(TVector2);
        // Does the same center-to-corner conversion as ELN_UserZoom.
        CControladorLimites.Ut_GetPos_From_Center_to_LeftUp(ref vPosLeftUp, vPosCenterDeseada, tInfoPosVisorController.fZoom, vSizeVisorPixel);
        tInfoPosVisorController.vPos = vPosLeftUp;
        return tInfoPosVisorController;
    }
}
