/*
 * Sets a layer on a transform's object and on every descendant, depth first; the string form first
 * looks the layer up by name.
 */
using UnityEngine;

public static class ChangeLayers
{
	public static void ChangeLayersRecursively(Transform root, string layerName)
	{
		ChangeLayersRecursively(root, LayerMask.NameToLayer(layerName));
	}

	public static void ChangeLayersRecursively(Transform root, int layer)
	{
		root.gameObject.layer = layer;
		for (int i = 0; i < root.childCount; i++)
		{
			ChangeLayersRecursively(root.GetChild(i), layer);
		}
	}
}
