/*
 * Converts a world or screen position into a simulated mouse position at the game's fixed
 * resolution. It stores the result in static fields and raises a mouse-move event with it, so code
 * can drive a pointer without a real mouse.
 */
using UnityEngine;

public class ConsoleCursor : MonoBehaviour
{
	public static int[] GetFakeMousePos
	{
		get
		{
			return new int[]
			{
				ConsoleCursor.fakeMouseX,
				ConsoleCursor.fakeMouseY
			};
		}
	}
	private void Start()
	{
		mainCam = Camera.main;
		ConsoleCursor.s_consoleInactive = true;
	}

	public void PositionCursor(Vector3 unityGameObjectWorldPosition)
	{
		screenPos = mainCam.WorldToScreenPoint(unityGameObjectWorldPosition);
		// This copy stays in screen pixels with its origin at the top; PositionCursor2D does not
		// update it.
		GetFakeMousePos2D = new Vector2(screenPos.x, Screen.height-screenPos.y);

		// Example: x 960 on a 1920-wide screen gives mx 0.5, so fakeMouseX becomes half of
		// GAME_RESOLUTION_X.
		float mx = screenPos.x / Screen.width;
		float my = screenPos.y / Screen.height;
		my = 1 - my; //Inverimos el eje

		ConsoleCursor.fakeMouseX = (int)(Globals.GAME_RESOLUTION_X * mx);
		ConsoleCursor.fakeMouseY = (int)(Globals.GAME_RESOLUTION_Y * my);

		Globals.g_pGestorEventos.EvMouseMove(ConsoleCursor.fakeMouseX, ConsoleCursor.fakeMouseY);
	}

	public void PositionCursor2D(Vector2 screenPos)
	{
		float mx = screenPos.x / Screen.width;
		float my = screenPos.y / Screen.height;
		my = 1 - my; //Inverimos el eje

		ConsoleCursor.fakeMouseX = (int)(Globals.GAME_RESOLUTION_X * mx);
		ConsoleCursor.fakeMouseY = (int)(Globals.GAME_RESOLUTION_Y * my);

		Globals.g_pGestorEventos.EvMouseMove(ConsoleCursor.fakeMouseX, ConsoleCursor.fakeMouseY);
	}

	public void ToggleCursor()
	{
		Globals.g_pGestorAplicacion.ShowCursorDeMundo(false);
		// Flips on every call; Start sets it back to true.
		ConsoleCursor.s_consoleInactive = !ConsoleCursor.s_consoleInactive;
	}

	public static bool s_consoleInactive = true;

	public static bool s_cursorShouldMoveScreen = false;

	private static int fakeMouseX = 0;

	private static int fakeMouseY = 0;

	private Camera mainCam;

	private Vector2 screenPos;

	public static Vector2 GetFakeMousePos2D;
}
