/*
 * A shield that is removed at once when no shielding stones are held, and otherwise breaks on the
 * 31st bubble hit.
 */
using UnityEngine;

public class GamePlayShieldCotrol : MonoBehaviour {
	public int health = 30;

	void Start () {
		if(GamePlayUserData.stoneOfShielding < 1)
			Destroy(gameObject);
	}

	void OnCollisionEnter(Collision collision){
		if(collision.gameObject.tag == "bubbledroped" || collision.gameObject.tag == "bubble"){
			if(health <= 0)
				Destroy(gameObject);
			health--;
		}
	}
}
