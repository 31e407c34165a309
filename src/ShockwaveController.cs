/*
 * Shows an expanding ring image on a UI canvas, pinned to a 3D object's screen position. Shockwave
 * stores the center object, the start and end sizes, and the attack, sustain and decay times, then
 * shows the image and raises a flag. The next unpaused Update stamps the start. Each frame it
 * grows the size across the whole duration, shapes alpha from the three phases and repositions the
 * image over the object. The image is hidden again at the end.
 */
using UnityEngine;

public class ShockwaveController : MonoBehaviour
{
    [HideInInspector]
    public GameObject mainCamera;
    [HideInInspector]
    public Camera cam;

    [SerializeField] GameObject gameController;
    GameController cGame;

    [SerializeField] GameObject viewController;
    [SpaceAttribute(10f)]
    [SerializeField] GameObject canvas;
    [SerializeField] GameObject image;
    CanvasGroup canvasGroup;
    RectTransform rectTransformImage;
    RectTransform rectTransformParent;

    GameObject centerObject;



    bool effectStart = false;
    bool effectNow = false;
    float effectStartSize;
    float effectEndSize;
    float effectAttackTime;
    float effectSustainTime;
    float effectDecayTime;
    float effectStartTime;



    // Start is called before the first frame update
    void Start()
    {
        cGame = gameController.GetComponent<GameController>();

        mainCamera = viewController.GetComponent<ViewController>().GetMainCamera();
        cam = mainCamera.GetComponent<Camera>();

        canvasGroup = canvas.GetComponent<CanvasGroup>();

        rectTransformImage = image.GetComponent<RectTransform>();
        rectTransformParent = image.transform.parent.GetComponent<RectTransform>();
    }
    


    // Update is called once per frame
    void Update()
    {
        if (cGame.GetPause()) {
            return;
        }



        // エフェクトの開始
        if (effectStart) {
            effectStart = false;
            effectNow = true;
            effectStartTime = Time.time;
        }


        // エフェクトの動き
        if (effectNow) {

            // 経過時間
            float e = Time.time - effectStartTime;
            // Total duration; the size interpolates across all of it, independent of the alpha
            // phases.
            float t = effectAttackTime + effectSustainTime + effectDecayTime;

            // 波紋の大きさ
            float size = Util.LerpFloat(effectStartSize, effectEndSize, e / t);

            // 透明度
            float alpha = 0;
            // With 0.2 s attack, 0.5 s sustain and 0.3 s decay, alpha is 0.5 at 0.1 s and 1 −
            // 0.15/0.3 = 0.5 at 0.85 s. A zero attack or decay fails its comparison, so its
            // division never runs.
            if (e < effectAttackTime) {
                alpha = e / effectAttackTime;
            }
            else if (e < effectAttackTime + effectSustainTime) {
                alpha = 1;
            }
            else if (e < t) {
                alpha = 1 - (e - effectAttackTime - effectSustainTime) / effectDecayTime;
            }
            // 終了時
            if (e >= t) {
                effectNow = false;
                image.SetActive(false);
            }
            // 演出の反映
            else {

                alpha = Util.ClampFloat(alpha);

                // 3Dオブジェクトのスクリーン座標に変換
                Vector2 scrPos = cam.WorldToScreenPoint(centerObject.transform.position);
                Vector2 canvasPos;
                // A null camera is what this Unity helper expects for a screen-space overlay
                // canvas. The result is in the parent rect's local space, so the image is placed
                // relative to its parent.
                RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransformParent, scrPos, null, out canvasPos);
                rectTransformImage.localPosition = canvasPos;

                rectTransformImage.sizeDelta = new Vector2(size, size);
                canvasGroup.alpha = alpha;
            }
        }
    }



    //---------------------------------------------------------- 公開関数 ----------------------------------------------------------



    // 使用関数
    public void Shockwave(GameObject target, float sizeStart, float sizeEnd, float secAttack, float secSustain, float secDecay) {

        centerObject = target;

        effectStartSize = sizeStart;
        effectEndSize = sizeEnd;

        effectAttackTime = secAttack;
        effectSustainTime = secSustain;
        effectDecayTime = secDecay;

        effectStart = true;

        // The image is shown immediately, while timing begins on the next unpaused Update.
        image.SetActive(true);
    }
}
