/*
 * Animates a UI counter panel. OpenCounter slides the panel vertically to a fixed y of -10, and
 * SquaredKleshas recolours the panel and grows the counter from its value n to n squared over a
 * given time. Both store a start time and a start value that Update reads each frame. Errors from
 * the count go to GameController.DisplayError.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CounterController : MonoBehaviour
{
	[SerializeField]
	private GameObject gameController;

	[Space(10)]
	[SerializeField]
	private GameObject panel;
	[SerializeField]
	private GameObject image;
	[SerializeField]
	private GameObject description;
	[SerializeField]
	private GameObject counter;
	
	[Space(10)]
	[SerializeField]
	private Color colorDefault1 = Color.white;
	[SerializeField]
	private Color colorDefault2 = Color.green;
	[SerializeField]
	private Color colorIncrease = Color.red;

	private GameController cGame;
	private RectTransform rectTransform;
	private Image iImage;
	private Text tDescription;
	private Text tCounter;

	private int kleshas = 108;

	private bool counterOpenNow;
	private float counterOpenTargetValue = -10;
	private float counterOpenTime;
	private float counterOpenStartTime;
	private float counterOpenStartValue;

	private bool squaredKleshasNow;
	private float squaredKleshasTime;
	private float squaredKleshasStartTime;
	private int squaredKleshasStartValue;

	// Start is called before the first frame update
	void Start ()
	{
		cGame = gameController.GetComponent<GameController>();
		iImage = image.GetComponent<Image>();
		tDescription = description.GetComponent<Text>();
		tCounter = counter.GetComponent<Text>();
		rectTransform = panel.GetComponent<RectTransform>();
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(counterOpenNow)
		{
			const float limit = 1.0f;
			float sec = (Time.time - counterOpenStartTime) / counterOpenTime;
			if (sec > limit)
			{
				rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, counterOpenTargetValue);
				counterOpenNow = false;
			}
			else
			{
				rectTransform.anchoredPosition = new Vector2(rectTransform.anchoredPosition.x, Util.LerpFloat(counterOpenStartValue, counterOpenTargetValue, sec));
			}
		}

		if (squaredKleshasNow)
		{
			const float limit = 1.0f;
			float sec = (Time.time - squaredKleshasStartTime) / squaredKleshasTime;
			try
			{
				if (sec > limit)
				{
					// Ends at exactly the start squared, so 108 becomes 11664, shown with digit
					// grouping such as 11,664, and the default colours come back.
					kleshas = checked((int)Math.Pow(squaredKleshasStartValue, 2.0));
					tCounter.text = kleshas.ToString("#,0");
					iImage.color = colorDefault1;
					tDescription.color = colorDefault1;
					tCounter.color = colorDefault2;
					squaredKleshasNow = false;
				}
				else
				{
					// Raises the start value to the power 1 + fraction, so 108 at halfway gives
					// 108^1.5 ≈ 1122. checked makes a result past int.MaxValue throw instead of
					// wrapping.
					kleshas = checked((int)Math.Pow(squaredKleshasStartValue, 1.0f + sec));
					tCounter.text = kleshas.ToString("#,0");
				}
			}
			catch (Exception error)
			{
				// On overflow, as in a third squaring from 136,048,896, the error is shown and the
				// growth stops, leaving the increase colours in place.
				cGame.DisplayError(error);
				squaredKleshasNow = false;
			}
		}
	}

	public void OpenCounter (float sec)
	{
		counterOpenTime = sec;
		counterOpenStartTime = Time.time;
		counterOpenStartValue = rectTransform.anchoredPosition.y;
		counterOpenNow = true;
	}

	public void SquaredKleshas (float sec)
	{
		iImage.color = colorIncrease;
		tDescription.color = colorIncrease;
		tCounter.color = colorIncrease;
		squaredKleshasTime = sec;
		squaredKleshasStartTime = Time.time;
		squaredKleshasStartValue = kleshas;
		squaredKleshasNow = true;
	}
	
}
