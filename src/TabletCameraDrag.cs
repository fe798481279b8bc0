/*
 * Scrolls the selected world view from a two-finger touch. The first touch's offset from the
 * screen centre picks the direction on each axis, and its distance as a fraction of the screen
 * size, times dragSpeed, sets how far to scroll. Update runs only the touch path. The mouse
 * variant measures in raw pixels and runs only if called from elsewhere. GetDragDirection handles
 * X and Y independently, so a diagonal drag scrolls on both axes in the same frame.
 */
using UnityEngine;

public class TabletCameraDrag : MonoBehaviour
{
    //DRAG CAMERA VIA SCREEN EDGES
    private Vector2 direction = Vector2.zero;
    private Vector2 startPos = Vector2.zero;
    /// <summary>
    /// Its values are only cast to int and compared inside GetDragDirection.
    /// </summary>
    private enum DraggedDirection
    {
        Up,
        Down,
        Right,
        Left
    }
    public float dragDistanceX;
    public float dragDistanceY;
    public float dragSpeed;
    private CVentanaVisorMundo m_pVisorMundoSeleccionado;
    Touch touch;


    // Update is called once per frame
    void Update()
    {
        DragCameraToScreenEdge();
    }

    public void DragCameraToScreenEdgeMouse()
    {
        if (Input.GetMouseButton(0))
        {
            if(Input.GetMouseButtonDown(0))
            {startPos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);}
            if (Input.GetMouseButton(0))
            {
                // Mouse distances are absolute pixel offsets from the press point and are not
                // divided by the screen size.
                direction = new Vector2(Input.mousePosition.x, Input.mousePosition.y) - startPos;
                dragDistanceX = Vector2.Distance( new Vector2(Input.mousePosition.x, 0) ,  new Vector2( startPos.x, 0));
                dragDistanceY = Vector2.Distance(new Vector2(0, Input.mousePosition.y), new Vector2(0, startPos.y));
            }
            GetDragDirection(direction);
        }
    }


    public void DragCameraToScreenEdge()
    {
        //DRAG SCREEN BY TOUCH
        if (Input.touchCount == (2))
        {
            //Store the first touch detected.
            touch = Input.GetTouch(0);
            // startPos is reset to the centre on every two-touch frame, so the drag is always
            // measured from the centre, not from where the finger landed.
            startPos = new Vector2(Screen.width / 2, Screen.height / 2);
            //Set the direction of the drag relative to the screen centre
            switch (touch.phase)
            {
                 case TouchPhase.Began:
                     startPos = new Vector2(Screen.width / 2, Screen.height / 2);
                     break;
                 case TouchPhase.Moved:
                    direction = touch.position - startPos;
                     // Example: on a 1920-wide screen with the centre at x=960, a touch at x=1344
                     // gives 384 / 1920 = 0.2.
                     dragDistanceX = Vector2.Distance(new Vector2(touch.position.x, 0), new Vector2(startPos.x, 0)) / Screen.width;
                     dragDistanceY = Vector2.Distance(new Vector2(0, touch.position.y), new Vector2(0, startPos.y)) / Screen.height;
                     break;
                 // Ended and Stationary frames leave direction and both distances as the last
                 // Moved frame set them. GetDragDirection below therefore keeps scrolling by those
                 // values while two fingers stay down.
                 case TouchPhase.Ended:
                     break;
             }
             GetDragDirection(direction);
        }
        else
        {
             // Zeroing here means a new two-finger gesture scrolls nothing until its first Moved
             // phase sets fresh distances.
             dragDistanceX = 0;
             dragDistanceY = 0;
        }
    }


    //DIRECTION VIA VIEWPORT
    private void GetDragDirection(Vector2 dragVector)
    {
        // In the touch path this is a dead zone of 8% of the screen width (or height, for the Y
        // check below).
        if (dragDistanceX > 0.08f)
        {
            // Any X offset at or below 0.2 pixels, including zero or a leftward drag, counts as
            // Left.
            int direction = dragVector.x > 0.2f ? (int)DraggedDirection.Right : (int)DraggedDirection.Left;
            if (direction == (int)DraggedDirection.Right)
            {
                // Example: dragDistanceX 0.2 with dragSpeed 10 scrolls the view right by 2.
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollRight(dragDistanceX * dragSpeed);
            }
            if (direction == (int)DraggedDirection.Left)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollLeft(dragDistanceX * dragSpeed);
            }
        }
        if (dragDistanceY > 0.08f)
        {
            // Screen Y grows upward, so a finger above the centre scrolls up.
            int direction = dragVector.y > 0.2f ? (int)DraggedDirection.Up : (int)DraggedDirection.Down;
            if (direction == (int)DraggedDirection.Down)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollDown(dragDistanceY * dragSpeed);
            }
            if (direction == (int)DraggedDirection.Up)
            {
                Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().ScrollUp(dragDistanceY * dragSpeed);
            }
        }
    }

}
