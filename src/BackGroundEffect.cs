/*
 * Animates the background gradient without end by picking one of the first three GradationUI
 * colors at random and blending it toward a random color.
 */
using uCPf;
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(GradationUI))]
public class BackGroundEffect : MonoBehaviour {

	GradationUI gradationUI;

	// Use this for initialization
	void Start () {
		gradationUI = GetComponent<GradationUI>();
		StartCoroutine(ColorChanger());
	}

	IEnumerator ColorChanger() {
		while (true) {
			int vertex = Random.Range(0, 3); // 変化させるカラーの頂点
			Color fromColor = gradationUI.colors[vertex];
			Color toColor = new Color(Random.value, Random.value, Random.value);

			float lerpTime = 0;
			// Color.Lerp clamps t at 1, so after five seconds the vertex equals toColor exactly
			// and the inner loop ends.
			while (gradationUI.colors[vertex] != toColor) {
				gradationUI.colors[vertex] = Color.Lerp(fromColor, toColor, lerpTime / 5);
				lerpTime += Time.deltaTime;
				gradationUI.UpdateColors();
				yield return null;
			}

			yield return null;
		}
	}
}
