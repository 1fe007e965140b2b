/*
 * Scores drifts reported by the static RCC_CarControllerV3.driftingNow flag. Update counts a drift
 * only after 0.25 seconds of continuous drifting, then adds points each frame, scaled by a
 * multiplier. DriftPointSystem shows the panel and raises the multiplier each time the slider
 * fills. After three seconds without drifting it starts UIAnimation, which slides and fades the
 * panel for one second. It then adds point times multiply to the saved "Money" and the session
 * total, and resets all scoring state.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriftPoint : MonoBehaviour {

    public float point;
    private int totalPoint;
    /// <summary>
    /// Seconds since drifting stopped while unpaid points remain; it is cleared on every scoring
    /// frame.
    /// </summary>
    public float stopDriftCounter;
    private int multiply = 1;
    private int limitMultiply;
    public Text pointText;
    public Text totalPointText;
    public Text multiplyText;

    public Slider DriftSlider;
    public Image BackGround;
    public Image Fill;
    public Image MultiplyPanel;
    public bool isUIAnimationPlay;                  //Drift bitince çalışacak olan UI animain için bool
    private float animationDuration;                //Animasyon ne kadar sürmesi gerektiğini belirler.
    private bool isStart;                           //Drift yapmaya başlayıp başlamadığını belirler.
    /// <summary>
    /// Seconds of the current drift before scoring begins.
    /// </summary>
    private float startLimit;

    private Vector2 BackGroundOP;
    private Vector2 FillOP;
    private Vector2 pointTextOP;
    private Vector2 multiplyTextOP;
    private Vector2 multiplyPanelOP;

    void Start ()
    {
        GetOrginalPositions();
    }
	
	void Update ()
    {
        if (RCC_CarControllerV3.driftingNow)
        {
            startLimit += Time.deltaTime;
        }
        else
        {
            startLimit = 0f;
            isStart = false;
        }
        // After this, isStart stays true until driftingNow goes false, because only the else
        // branch clears it. At 60 fps that is about 15 frames of drifting.
        if (startLimit > 0.25f) { isStart = true; startLimit = 0f; }

        // Points grow by 55 per second times the multiplier, so two seconds at x2 give 220.
        if (isStart) point += Time.deltaTime * 55 * multiply;
        else if (point > 0) stopDriftCounter += Time.deltaTime;
            
        if (isUIAnimationPlay)
        {
            UIAnimation();
            animationDuration += Time.deltaTime;
        }
        
        DriftPointSystem();
    }

    void DriftPointSystem()
    {
        // Update still adds to point while this returns, so points earned during the fade are
        // included in the payout.
        if(isUIAnimationPlay)
        {
            return;
        }
        //Drift puanı Text'e atanır.
        if (isStart)
        {
            pointText.gameObject.SetActive(true);
            multiplyText.gameObject.SetActive(true);
            BackGround.gameObject.SetActive(true);
            Fill.gameObject.SetActive(true);
            MultiplyPanel.gameObject.SetActive(true);

            pointText.text = ((int)point).ToString();
            DriftSlider.value = point;                          //Drift yapıldıkça sliderda ilerleme meydana gelir.
            // With the reset range of 0 to 150, passing 150 moves the range to 150–450 and the
            // multiplier to x2. The next step comes at 450, which gives 450–1350 and x3.
            if (point > DriftSlider.maxValue)                   //Slider maksimum değere gelirse çarpan bir artırılır.
            {
                DriftSlider.minValue = DriftSlider.maxValue;
                DriftSlider.maxValue *= 3f;
                // Slider clamps this to the new minValue, so the bar starts from its left end.
                DriftSlider.value = 0;
                multiply++;
                multiplyText.text = "x" + multiply;
            }

            stopDriftCounter = 0; //Bu değer hiç arttırılmıyorsa zaten drift yapılıyordur. Bu da o değeri sıfırlar.
        }
        else if (point > 0 && stopDriftCounter > 3f)
        {
            // This is reached only when point is above zero and no drift has scored for over three
            // seconds.
            isUIAnimationPlay = true;
        }
    }

    void UIAnimation()
    {
        if (animationDuration < 1)
        {
            // Each element moves down 20 units per second and loses 1 alpha per second, so over
            // the one-second animation it falls about 20 units and fades from full to clear.
            pointText.rectTransform.anchoredPosition = new Vector2(pointText.rectTransform.anchoredPosition.x, pointText.rectTransform.anchoredPosition.y - Time.deltaTime * 20);
            BackGround.rectTransform.anchoredPosition = new Vector2(BackGround.rectTransform.anchoredPosition.x, BackGround.rectTransform.anchoredPosition.y - Time.deltaTime * 20);
            Fill.rectTransform.anchoredPosition = new Vector2(Fill.rectTransform.anchoredPosition.x, Fill.rectTransform.anchoredPosition.y - Time.deltaTime * 20);
            MultiplyPanel.rectTransform.anchoredPosition = new Vector2(MultiplyPanel.rectTransform.anchoredPosition.x, MultiplyPanel.rectTransform.anchoredPosition.y - Time.deltaTime * 20);
            pointText.color = new Color(pointText.color.r, pointText.color.g, pointText.color.b, pointText.color.a - Time.deltaTime);
            multiplyText.color = new Color(multiplyText.color.r, multiplyText.color.g, multiplyText.color.b, multiplyText.color.a - Time.deltaTime);
            BackGround.color = new Color(BackGround.color.r, BackGround.color.g, BackGround.color.b, BackGround.color.a - Time.deltaTime);
            Fill.color = new Color(Fill.color.r, Fill.color.g, Fill.color.b, Fill.color.a - Time.deltaTime);
            MultiplyPanel.color = new Color(MultiplyPanel.color.r, MultiplyPanel.color.g, MultiplyPanel.color.b, MultiplyPanel.color.a - Time.deltaTime);
        }
        else
        {
            pointText.gameObject.SetActive(false);
            multiplyText.gameObject.SetActive(false);
            BackGround.gameObject.SetActive(false);
            Fill.gameObject.SetActive(false);
            MultiplyPanel.gameObject.SetActive(false);

            //Aniationun başladığı gibi objelerin orjin konumunu tekrar atar. Alpha değerinide tekrar 1 yapar.
            pointText.rectTransform.anchoredPosition = pointTextOP;
            multiplyText.rectTransform.anchoredPosition = multiplyTextOP;
            BackGround.rectTransform.anchoredPosition = BackGroundOP;
            Fill.rectTransform.anchoredPosition = FillOP;
            MultiplyPanel.rectTransform.anchoredPosition = multiplyPanelOP;
            pointText.color = new Color(pointText.color.r, pointText.color.g, pointText.color.b, 1);
            multiplyText.color = new Color(multiplyText.color.r, multiplyText.color.g, multiplyText.color.b, 1);
            BackGround.color = new Color(BackGround.color.r, BackGround.color.g, BackGround.color.b, 1);
            Fill.color = new Color(Fill.color.r, Fill.color.g, Fill.color.b, 1);
            // The multiplier panel is reset to 0.4 alpha, while the other elements are reset to 1.
            MultiplyPanel.color = new Color(MultiplyPanel.color.r, MultiplyPanel.color.g, MultiplyPanel.color.b, 0.4f);

            //Toplam kazanılan puan oyun sonunda hesaplanmak yerine bu fonksiyon her çalıştığı anda hesaplanır.
            PlayerPrefs.SetInt("Money", PlayerPrefs.GetInt("Money") + (int)point * multiply);
            // The cast applies before the multiply, so point 320.7 at x2 pays 640.
            totalPoint += (int)point * multiply;
            totalPointText.text = totalPoint.ToString();
            

            //Point 0 ve Slider min 0 olması lazım.
            DriftSlider.value = 0f;
            multiply = 1;
            multiplyText.text = "x" + multiply.ToString();
            stopDriftCounter = 0;
            point = 0;
            pointText.text = point.ToString();
            // The range returns to 0–150, so the next drift's first multiplier step is at 150
            // points.
            DriftSlider.maxValue = 150f;
            DriftSlider.minValue = 0f;
            animationDuration = 0;
            isUIAnimationPlay = false;
        }
    }

    /// <summary>
    /// These positions are saved in Start, before any animation moves the panel, so UIAnimation can
    /// put each element back.
    /// </summary>
    void GetOrginalPositions()
    {
        BackGroundOP = BackGround.rectTransform.anchoredPosition;
        FillOP = Fill.rectTransform.anchoredPosition;
        pointTextOP = pointText.rectTransform.anchoredPosition;
        multiplyTextOP = multiplyText.rectTransform.anchoredPosition;
        multiplyPanelOP = MultiplyPanel.rectTransform.anchoredPosition;
    }
}
