/*
 * Records a path link: its source node, destination node and a link parameter.
 */
using UnityEngine;


public class TTransicion
{
    public TPathNode pSrcNode;
    public TPathNode pDestNode;
    public uint nLinkParam;
}
