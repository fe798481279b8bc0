/*
 * Inspector attribute that carries one display name per array element, given in order.
 */
using UnityEngine;

public class NamedArrayAttribute : PropertyAttribute
{
	public readonly string[] names;

	public NamedArrayAttribute(string[] names)
	{
		this.names = names;
	}
}
