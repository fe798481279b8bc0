/*
 * Keeps one persistent instance holding three inspector-assigned groups of particle prefabs. On
 * Start it appends them to allParticles in the order explosion, water, generic. Element i of each
 * group matches the i-th name in its NamedArray list. A later duplicate removes its own component,
 * so Instance() returns the first instance to wake, or null before any has.
 */
using System.Collections.Generic;
using UnityEngine;

public class ParticlePrefabs : MonoBehaviour
{
	private static ParticlePrefabs s_instance;

	[NamedArray(new string[] {
		"Grenade Explosion",
		"Smoke Trail",
		"Gas Granade Explosion",
		"Molotov Explosion",
		"Tank Mine Explosion",
		"Anti Personal Mine Explosion",
		"Smoke Bomb",
		"Water Mine"
	})]
	public GameObject[] ExplosionParticles;

	[NamedArray(new string[] {
		"Wake Zodiak",
		"Wake Speedboat",
		"Wake Anfibia",
		"Small Splash",
		"MediumSplash",
		"Shower Spray",
		"Fountain Water",
		"Splash Small",
		"Splash Medium",
		"Splash Large"
	})]
	public GameObject[] WaterParticles;

	[NamedArray(new string[] {
		"Tobacco Smoke",
		"Gunshot Blood",
		"Blood Underwater",
		"On Fire",
		"FireBBQ",
		"Flame Thrower",
		"Sparks",
		"TrainSmoke",
		"Smoke Chimney Light",
		"Smoke Chimney Dark",
		"Steam Particles",
		"Steam Constant",
		"Bazooka Particles",
		"Sleep Particle",
		"Bury Body Dust",
		"Fire Camp",
		"Underwater Bubbles"
	})]
	public GameObject[] GenericParticles;

	[HideInInspector]
	public List<GameObject> allParticles = new List<GameObject>();

	private void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
			// Passing the component keeps its whole GameObject alive across scene loads.
			Object.DontDestroyOnLoad(this);
		}
		else
		{
			// Removes only this component; the duplicate's GameObject stays.
			Object.Destroy(this);
		}
	}

	private void Start()
	{
		AddListElementsToAllParticles(ExplosionParticles);
		AddListElementsToAllParticles(WaterParticles);
		AddListElementsToAllParticles(GenericParticles);
	}

	/// <summary>
	/// With eight explosion prefabs, the first water prefab ends up at index 8 of allParticles.
	/// </summary>
	private void AddListElementsToAllParticles(GameObject[] listToAdd)
	{
		foreach (GameObject item in listToAdd)
		{
			allParticles.Add(item);
		}
	}

	public static ParticlePrefabs Instance()
	{
		return s_instance;
	}
}
