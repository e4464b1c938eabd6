/*
 * Cycles the shared control profile through 0, 1 and 2 on each click. It pushes the chosen profile
 * to the -MainComponents object by SendMessage and shows the profile's name from
 * GamePlayDeviceControll.namesValues.
 */
using UnityEngine;

public class SensivitySettings : MonoBehaviour {

    public TextMesh _text;
    public int currentValue;
    
    void Start()
    {
         currentValue= GamePlayDeviceControll.currentProfile;
         UpdateText();       
    }
	
    void OnMouseDown()
    {
        // After profile 2 the value wraps back to 0.
        if(GamePlayDeviceControll.currentProfile == 2)
            GamePlayDeviceControll.currentProfile = 0;
        else
            GamePlayDeviceControll.currentProfile++;

        currentValue = GamePlayDeviceControll.currentProfile;
        UpdateText();
    }

    void UpdateText()
    {
        GameObject.Find("-MainComponents").SendMessage("SetNewProfile", currentValue);
        _text.text = GamePlayDeviceControll.namesValues[currentValue];
    }
    
}
