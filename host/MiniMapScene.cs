// The start's part of the level scene for the minimap of an exterior: the 3D model instance's
// prefab that OriginalGame holds (a character's model, blank; the minimap lists a character only
// where it has one), and the map's image of the mission (blank), which MiniMap loads by name; the
// map image's EventTrigger, which hands a click on the map to MiniMap.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;

public static partial class Program
{
    static void MiniMapScene(LevelData data, string mission)
    {
        GameObject prefabs = Inactive("AbiPrefabs");
        GameObject prefab = Child(prefabs, "AbiInstance", true);
        prefab.AddComponent<AbiInstance>();
        // The commando's model (blank): its mesh's renderer, which the instance shows.
        GameObject model = Child(prefabs, "COMANDO", true);
        model.AddComponent<MeshFilter>().mesh = new Mesh();
        model.AddComponent<MeshRenderer>();
        data.m_abiFiles[0].m_geometries = new[] { model };
        OriginalGame.Instance().m_abiInstancePrefab = prefab;
        UnityEngine.Resources.Register("MapImages/" + mission, new Texture2D(64, 64));
    }

    // The map image's EventTrigger, as the scene wires it: a click on the image (its button and
    // screen point) goes to MoveCameraToMinimapPos.
    static void MiniMapClick(MiniMap map, Component image)
    {
        EventTrigger.Entry click = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
        UnityEventTools.AddPersistentListener(click.callback, map.MoveCameraToMinimapPos);
        image.gameObject.AddComponent<EventTrigger>().triggers.Add(click);
    }
}
