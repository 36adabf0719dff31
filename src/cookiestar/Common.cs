using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace cookiestar
{
	/// <summary>
	/// Shared helpers for moving, scaling and fading objects and for finding children. Each
	/// coroutine stops when its object is destroyed.
	/// </summary>
	public class Common
	{
		/// <summary>
		/// Moves obj's world position to dest over about t seconds, like ItemHandler.MoveItemByTime;
		/// once its time is up it lands on dest, whatever else moved obj meanwhile.
		/// </summary>
		public static IEnumerator MoveObject(GameObject obj, Vector3 dest, float t, float epsilon)
		{
			float i = 0, rate = 1 / (t > 0 ? t : 1);
			while (obj != null && i < 1 && (Mathf.Abs(obj.transform.position.x - dest.x) > epsilon || Mathf.Abs(obj.transform.position.y - dest.y) > epsilon))
			{
				i += Time.deltaTime * rate;
				obj.transform.position = Vector3.Lerp(obj.transform.position, dest, i);
				yield return null;
			}
			if (obj != null) {
				obj.transform.position = dest;
			}
		}

		/// <summary>
		/// Moves obj's local position to dest over about t seconds, landing on dest once its time is up.
		/// </summary>
		public static IEnumerator MoveLocalObject(GameObject obj, Vector3 dest, float t, float epsilon)
		{
			float i = 0, rate = 1 / (t > 0 ? t : 1);
			while (obj != null && i < 1 && (Mathf.Abs(obj.transform.localPosition.x - dest.x) > epsilon || Mathf.Abs(obj.transform.localPosition.y - dest.y) > epsilon))
			{
				i += Time.deltaTime * rate;
				obj.transform.localPosition = Vector3.Lerp(obj.transform.localPosition, dest, i);
				yield return null;
			}
			if (obj != null) {
				obj.transform.localPosition = dest;
			}
		}

		/// <summary>
		/// Moves obj's local position to dest at a steady speed, like ItemHandler.MoveItemBySpeed.
		/// </summary>
		public static IEnumerator MoveLocalObjectBySpeed(GameObject obj, Vector3 dest, float speed, float epsilon)
		{
			while (obj != null && (Mathf.Abs(obj.transform.localPosition.x - dest.x) > epsilon || Mathf.Abs(obj.transform.localPosition.y - dest.y) > epsilon))
			{
				obj.transform.localPosition = Vector3.MoveTowards(obj.transform.localPosition, dest, Time.deltaTime * speed);
				yield return null;
			}
			if (obj != null) {
				obj.transform.localPosition = dest;
			}
		}

		/// <summary>
		/// Scales obj's local scale to scale over about t seconds.
		/// </summary>
		public static IEnumerator ScaleLocalObject(GameObject obj, Vector3 scale, float t, float epsilon)
		{
			float i = 0, rate = 1 / (t > 0 ? t : 1);
			while (obj != null && (Mathf.Abs(obj.transform.localScale.x - scale.x) > epsilon || Mathf.Abs(obj.transform.localScale.y - scale.y) > epsilon))
			{
				i += Time.deltaTime * rate;
				obj.transform.localScale = Vector3.Lerp(obj.transform.localScale, scale, i);
				yield return null;
			}
			if (obj != null) {
				obj.transform.localScale = scale;
			}
		}

		/// <summary>
		/// Fades the renderer's alpha from alpha to 0 over about t seconds.
		/// </summary>
		public static IEnumerator FadeOut(SpriteRenderer spr, float alpha, float t)
		{
			float i = 0, rate = 1 / (t > 0 ? t : 1);
			while (spr != null && i < 1)
			{
				i += Time.deltaTime * rate;
				Color color = spr.color;
				color.a = Mathf.Lerp(alpha, 0, i);
				spr.color = color;
				yield return null;
			}
		}

		/// <summary>
		/// Sets enabled on the Renderer of obj and of every descendant that has one.
		/// </summary>
		public static void SetRendererAllChild(GameObject obj, bool val)
		{
			Renderer renderer = obj.GetComponent<Renderer>();
			if (renderer != null) {
				renderer.enabled = val;
			}
			foreach (Transform child in obj.transform) {
				SetRendererAllChild(child.gameObject, val);
			}
		}

		/// <summary>
		/// The first descendant named name (depth first), or null.
		/// </summary>
		public static GameObject GetChildGameObjectByName(GameObject obj, string name)
		{
			foreach (Transform child in obj.transform) {
				if (child.name == name) {
					return child.gameObject;
				}
				GameObject found = GetChildGameObjectByName(child.gameObject, name);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The first descendant tagged tag (depth first), or null.
		/// </summary>
		public static GameObject GetChildGameObjectByTagName(GameObject obj, string tag)
		{
			foreach (Transform child in obj.transform) {
				if (child.tag == tag) {
					return child.gameObject;
				}
				GameObject found = GetChildGameObjectByTagName(child.gameObject, tag);
				if (found != null) {
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// The direct children of obj.
		/// </summary>
		public static Transform[] GetTransformsOfChilds(GameObject obj)
		{
			List<Transform> list = new List<Transform>();
			foreach (Transform child in obj.transform) {
				list.Add(child);
			}
			return list.ToArray();
		}

		public static Vector3 MidPoint(Vector3 a, Vector3 b)
		{
			return (a + b) / 2f;
		}

		/// <summary>
		/// True when a and b are the same object.
		/// </summary>
		public static bool CompareTwoObject(GameObject a, GameObject b)
		{
			return a == b;
		}
	}
}
