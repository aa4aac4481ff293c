/*
 * Holds a transform's object, renderer and material. The constructor needs a Renderer and takes
 * that renderer's own material.
 */
using UnityEngine;

public class CachedGOComponents {
	public GameObject c_gameObject;
	public Transform c_transform;
	public Renderer c_renderer;
	public Material c_material;

	public CachedGOComponents(Transform transform) {
		c_transform = transform;
		c_gameObject = transform.gameObject;
		c_renderer = transform.GetComponent<Renderer>();
		c_material = c_renderer.material;
	}
}
