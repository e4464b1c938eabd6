using UnityEngine;

public class Debug_print : BaseBehaviour {

    void Awake()
    {
    }

    /// <summary>
    /// The empty Init override keeps the base Init from running.
    /// </summary>
    protected override void Init()
    {
    }



	// Use this for initialization
	void Start () {



	}

	// Update is called once per frame
	void Update () {
	
	}
}
