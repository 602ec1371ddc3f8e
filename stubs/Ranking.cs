// Plain stand-in for the online ranking that receives UI's setRanking message: it logs the score.
using UnityEngine;

public class Ranking : MonoBehaviour
{
	public void setRanking(int score) { Debug.Log("setRanking " + score); }
}
