/*
 * Sends a gift request for giftName when its Button is tapped, using the game model found through
 * the GameController-tagged object.
 */
using UnityEngine;
using System.Collections;

using GarraVel;

public class SendGiftButton : MonoBehaviour
{
    public string giftName;
    public int giftId;
    private GameModel _gameModel;

    // Use this for initialization
    void Start()
    {
        GameObject go = GameObject.FindWithTag("GameController");
        BubbleAgeManager bam = go.GetComponent<BubbleAgeManager>();

        _gameModel = bam.GetModel("Game") as GameModel;
        gameObject.GetComponent<Button>().onTapEnd += sendGift;
    }
    private void sendGift(GameObject button)
    {
        // The payload is {data: {gift: giftName, qty: 1}} and the recipient list is left empty,
        // unlike the resend in GiftMessageSlot, which names the sender. Each tap adds a new
        // request component.
        FacebookSendRequest request = gameObject.AddComponent<FacebookSendRequest>();
        Hashtable data = new Hashtable();
        Hashtable innerData = new Hashtable();
        innerData["gift"] = giftName;
        innerData["qty"] = 1;
        data["data"] = innerData;
        request.title = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_TITTLE);
        request.message = _gameModel.GetText(GameTextConsts.FACEBOOK_INVITE_FRIEND_POPUP_MESSAGE);
        request.to = new System.Collections.Generic.List<string>();
        request.data = data;
        request.Send();
    }
}
