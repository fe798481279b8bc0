/*
 * Declares a node type with only an empty constructor and no state.
 */
using UnityEngine;

public class CVolumeSortGroupNode
{
    public CVolumeSortGroupNode()
    {

    }
}
