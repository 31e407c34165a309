/*
 * Fades the emission color of a set of renderers' materials toward a target over time.
 * ChangeEmissionColor only records the request and raises a start flag. The next Update captures
 * each material's current _EmissionColor and the start time, and later frames interpolate toward
 * the target, optionally eased through Util.LinearToCosine. The target is set exactly once the
 * duration has passed, or at once when the duration is zero or negative.
 */
using UnityEngine;

public class MaterialController : MonoBehaviour {

	// EmissionColor 変化用
	GameObject[] emissionColorChangeObjects;
	Material[] emissionColorChangeMaterials;
	bool emissionColorChangeStart;
	bool emissionColorChangeNow;
	bool emissionColorChangeIsSineCurve;
	float emissionColorChangeTime;
	float emissionColorChangeStartTime;
	Color[] emissionColorChangeStartValue;
	Color emissionColorChangeTargetValue;

	// Start is called before the first frame update
	void Start() {
		if (emissionColorChangeObjects != null) {
			emissionColorChangeMaterials = new Material[emissionColorChangeObjects.Length];
			for (int i = 0; i < emissionColorChangeObjects.Length; i++) {
				emissionColorChangeMaterials[i] = emissionColorChangeObjects[i].GetComponent<Renderer>().material;
			}
        }
    }

    // Update is called once per frame
    void Update() {
		// EmissionColor 変化用
		if (emissionColorChangeStart) {
			emissionColorChangeStart = false;
			emissionColorChangeNow = true;

			emissionColorChangeStartTime = Time.time;
			// Start colors are read in the first Update after a request, so a request made while a
			// fade is still running starts from the colors reached so far.
			emissionColorChangeStartValue = new Color[emissionColorChangeMaterials.Length];
			for (int i = 0; i < emissionColorChangeMaterials.Length; i++)
			{
				emissionColorChangeStartValue[i] = emissionColorChangeMaterials[i].GetColor("_EmissionColor");
			}
		}
		if (emissionColorChangeNow) {
			if (emissionColorChangeTime > 0) {
				// Example: with sec 1 and a start at Time.time 10, rate is 0.5 at 10.5. After 11
				// the rate exceeds 1 and the target color is set exactly.
				float rate = (Time.time - emissionColorChangeStartTime) / emissionColorChangeTime;
				if (rate > 1) {
					for (int i = 0; i < emissionColorChangeMaterials.Length; i++)
					{
						emissionColorChangeMaterials[i].SetColor("_EmissionColor", emissionColorChangeTargetValue);
					}
					emissionColorChangeNow = false;
				} else {
					if (emissionColorChangeIsSineCurve) {
						rate = Util.LinearToCosine(rate);
					}
					for (int i = 0; i < emissionColorChangeMaterials.Length; i++)
					{
						emissionColorChangeMaterials[i].SetColor("_EmissionColor", Color.Lerp(emissionColorChangeStartValue[i], emissionColorChangeTargetValue, rate));
					}
				}
			} else {
				for (int i = 0; i < emissionColorChangeMaterials.Length; i++)
				{
					emissionColorChangeMaterials[i].SetColor("_EmissionColor", emissionColorChangeTargetValue);
				}
				emissionColorChangeNow = false;
			}
		}
    }

	// 指定したオブジェクトのEmissionColorを変化させる
	public void ChangeEmissionColor(GameObject[] gameObjects, Color target, float intensity, float sec, bool sine) {
		// An empty array returns before any field changes, so a fade already running carries on.
		if (gameObjects.Length < 1) {
			return;
		}

		emissionColorChangeObjects = gameObjects;
		Material[] materials = new Material[emissionColorChangeObjects.Length];
		for (int i = 0; i < gameObjects.Length; i++) {
			materials[i] = gameObjects[i].GetComponent<Renderer>().material;
		}
		emissionColorChangeMaterials = materials;
		// 色を強くする
		emissionColorChangeTargetValue = Util.SDRToHDR(target, intensity);
		emissionColorChangeTime = sec;
		emissionColorChangeIsSineCurve = sine;
		emissionColorChangeStart = true;
	}
}
