/*
 * Calls PlaySound on the RandomSoundPlayer of the object at the given index, ignoring indexes at
 * or past the array's end.
 */
using UnityEngine;

public class AnimatorEventReceiver : MonoBehaviour
{
	[SerializeField]
	private GameObject[] playSoundObjects;
	
	public void PlaySound (int num)
	{
		if(num < playSoundObjects.Length)
		{
			playSoundObjects[num].GetComponent<RandomSoundPlayer>().PlaySound();
		}
	}
}
