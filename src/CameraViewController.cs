/// <summary>
/// The four map view orientations by MapManager's view index, as the pad controls turn their
/// directions for them (index 1 is the left view, MapView.CameraViews.View_Left).
/// </summary>
public static class CameraViewController
{
    public enum ViewType
    {
        STANDARD = 0,
        LEFT_SIDE = 1,
        INVERTED = 2,
        BIRD_EYE = 3
    }
}
