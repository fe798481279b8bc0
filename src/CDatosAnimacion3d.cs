/*
 * Bundles one ABI entry with the sequence manager and model derived from it; FetchUnityData sets
 * all three together, whether called from the constructor that takes an entry or from Init, which
 * looks the entry up by name and returns 0. The parameterless constructor leaves the entry and
 * sequences null until Init.
 */
using UnityEngine;

public class CDatosAnimacion3d
{
    LevelData.AbiEntry m_abi;
    CGestorSecuencias m_sequences;
    CModelo_Objetos3d m_model = new CModelo_Objetos3d();

    public CDatosAnimacion3d()
    {
    }

    public CDatosAnimacion3d(LevelData.AbiEntry anAnimPrefab)
    {
        FetchUnityData(anAnimPrefab);
    }

    public int Init(string pszNombreFicheroParam, bool bCreaNormales = false)
    {
        LevelData.AbiEntry prefab = GameToUnity.GetAbiEntry(pszNombreFicheroParam);
        FetchUnityData(prefab);
        return 0;
    }

    public CGestorSecuencias GetGestorSecuencias()
    {
        return m_sequences;
    }

    public CModelo_Objetos3d GetModelo()
    {
        return m_model;
    }

    public uint GetNSeqByName(string pszName)
    {
        return m_sequences.GetNSeqByName(pszName);
    }

    public LevelData.AbiEntry GetAbiEntry()
    {
        return m_abi;
    }

    private void FetchUnityData(LevelData.AbiEntry anEntry)
    {
        m_abi = anEntry;
        m_sequences = new CGestorSecuencias(anEntry);
        m_model.Init(anEntry);
    }
}
