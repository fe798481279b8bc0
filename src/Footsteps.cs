using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Footprints left on the ground (CGestorHuellas): each keeps its game position, angle, tone and
/// the game tick it fades at, and its place on the map for the active view.
/// </summary>
public static class Footsteps
{
    public class Footstep
    {
        public TVector3 m_pos;
        public TAngulo m_angle;
        public int m_colour;
        public uint m_endTick;
        public Vector3 m_unityPos;
        public float m_unityAngle;
    }

    private static List<Footstep> s_footsteps = new List<Footstep>();

    /// <summary>
    /// aDuration is in game ticks. Prints that have run their time are dropped first.
    /// </summary>
    public static void CreateFootstep(TVector3 aPos, TAngulo anAngle, int aColour, int aDuration)
    {
        RemoveExpired();
        Footstep step = new Footstep();
        step.m_pos = aPos;
        step.m_angle = anAngle;
        step.m_colour = aColour;
        step.m_endTick = CJuego.s_mainLoopUpdateCurrent + (uint)aDuration;
        Place(step);
        s_footsteps.Add(step);
    }

    /// <summary>
    /// Every print is placed again for the new view.
    /// </summary>
    public static void OnViewChanged()
    {
        RemoveExpired();
        for (int i = 0; i < s_footsteps.Count; i++)
        {
            Place(s_footsteps[i]);
        }
    }

    public static List<Footstep> GetFootsteps()
    {
        RemoveExpired();
        return s_footsteps;
    }

    private static void RemoveExpired()
    {
        uint now = CJuego.s_mainLoopUpdateCurrent;
        // The difference is read as signed so a tick counter wrap keeps the order.
        s_footsteps.RemoveAll(step => (int)(now - step.m_endTick) >= 0);
    }

    /// <summary>
    /// Flattened onto the map along the active view, game y and z swapped for Unity; the game angle
    /// runs the opposite way to Unity's yaw.
    /// </summary>
    private static void Place(Footstep aStep)
    {
        TVector3 pos = GameToUnity.UpdateToBodgedPos(aStep.m_pos);
        aStep.m_unityPos = new Vector3(pos.x, pos.z, pos.y) * OriginalGame.Instance().m_worldScale;
        aStep.m_unityAngle = 360f - aStep.m_angle.GetGrados() + MapManager.Instance().GetViewAngle();
    }
}
