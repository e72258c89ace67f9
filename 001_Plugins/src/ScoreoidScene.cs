using UnityEngine;

/// <summary>
/// Empty scene behaviour that adds no startup or per-frame work.
/// </summary>
public class ScoreoidScene : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
