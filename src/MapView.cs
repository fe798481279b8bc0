/// <summary>
/// The four fixed camera views of a 2D map, in MapManager's view index order (each turns the map
/// a further 90 degrees).
/// </summary>
public static class MapView
{
    public enum CameraViews
    {
        View_Back = 0,
        View_Left = 1,
        View_Front = 2,
        View_Right = 3,
        View_Count = 4
    }
}
