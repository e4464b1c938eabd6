using UnityEngine;

public class ShareMaterial : MonoBehaviour {



    
    // инициализируется в инспекторе . нужнот его добавить в скрипт на префаб 
    //  выбрать материал - и выставить на он замажет все остальные
    public bool isPArticleEmiter;
    
    public Material MaterialToAdd;
    
    

    
    /// <summary>
    /// When isPArticleEmiter is set, the material goes to the ParticleRenderer instead of the
    /// renderer.
    /// </summary>
    void Awake () {
	if (!isPArticleEmiter) {
	renderer.sharedMaterial = MaterialToAdd;
	} else
	{
	gameObject.GetComponent<ParticleRenderer>().sharedMaterial = MaterialToAdd;
	}
        

	}
	
	
}
