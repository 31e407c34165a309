/*
 * Drives two post-processing effects of one volume. Exposure follows the public brightness field
 * every frame, and SoundWaveDistortion triggers a fading sine wobble of lens distortion. Start
 * finds both effect settings in the profile. SoundWaveDistortion only stores parameters and raises
 * a flag that Update turns into a timed run.
 */
using UnityEngine.Rendering.PostProcessing;
using UnityEngine;



public class PostProcessVolumeController : MonoBehaviour
{
    [SerializeField]
    private PostProcessVolume postProcessVolume;



    public float brightness = 0;
    private ColorGrading colorGrading;
    private LensDistortion lensDistortion;



    //-------------------------------------------------------------------------------



    void Start() {

        foreach (var setting in postProcessVolume.profile.settings) {

            // The cast result is tested as a UnityEngine.Object, so only a matching setting
            // passes; a later match replaces an earlier one.
            if (setting as ColorGrading) {
                colorGrading = setting as ColorGrading;
            }
            if (setting as LensDistortion) {
                lensDistortion = setting as LensDistortion;
            }
        }
    }



    // Update is called once per frame
    void Update() {

        // Exposure is five times brightness, so 0.4 gives 2.
        colorGrading.postExposure.value = brightness * 5;



        // update distortion
        if (soundWaveDistortionStart) {

            soundWaveDistortionStart = false;
            soundWaveDistortionNow = true;
            soundWaveDistortionStartTime = Time.time;
        }

        if (soundWaveDistortionNow) {

            float t = Time.time - soundWaveDistortionStartTime;
            float distortion = Mathf.Sin(t * 2 * Mathf.PI * soundWaveDistortionFrequency) * soundWaveDistortionIntensity;

            // Linear fade from 1 to 0 over the run. With freq 2, intensity 50 and time 1, the
            // value at 0.125 s is sin(π/2)·50 × 0.875 = 43.75.
            float transition = 1 - t / soundWaveDistortionTime;
            if (transition < 0) {
                transition = 0;
                soundWaveDistortionNow = false;
            }

            lensDistortion.intensity.value = distortion * transition;
        }
    }



    //---------------------------------------------------------- 公開関数 ----------------------------------------------------------



    private bool soundWaveDistortionStart = false;
    private bool soundWaveDistortionNow = false;
    private float soundWaveDistortionTime = 0;
    private float soundWaveDistortionStartTime = 0;
    private float soundWaveDistortionFrequency = 0;
    private float soundWaveDistortionIntensity = 0;

    public void SoundWaveDistortion(float freq, float intensity, float time) {

        // A non-positive time is ignored, which keeps the fade's division by time meaningful.
        if (time <= 0) {
            return;
        }

        soundWaveDistortionFrequency = freq;
        soundWaveDistortionIntensity = intensity;
        soundWaveDistortionTime = time;
        soundWaveDistortionStart = true;
    }
}
