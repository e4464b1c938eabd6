/*
 * On tap end, clears saved properties through the dataSaver of the BubbleAgeManager on the object
 * tagged GameController, then throws a UnityException saying the user data was cleaned.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class RemoveUserDataButton : MonoBehaviour
{
    private Button button;

    private void Awake()
    {
        Debug.Log("RemoveUserDataButton awake");
        this.button = this.GetComponent<Button>();
        this.button.onTapEnd += OnButtonClick;
    }

    private void OnButtonClick(GameObject gameObject)
    {
        GameObject go = GameObject.FindWithTag("GameController");
        BubbleAgeManager gmcontroller = go.GetComponent<BubbleAgeManager>();
        gmcontroller.dataSaver.ClearProperties();
        throw new UnityException("User data was cleaned");
    }
}
