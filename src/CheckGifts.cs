/*
 * Downloads pending Facebook app requests (gifts) for the stored Facebook user and stores them on
 * the game model. Execute starts the download only when the session is valid and a Facebook id is
 * stored. In either case it raises complete at once, so the gift list arrives later in the
 * background. getGifts posts the id, parses the XML reply with parseRequests and replaces
 * GameModel.GiftsRecived, and the component removes itself when it is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Prime31;

public class CheckGifts : BaseBehaviour, ITask {

    private PersistentData _deviceData;

    private GameModel _gameModel;

    #region ITask

    public event OnTaskDelegate complete;

    public event OnTaskDelegate fail;

    #endregion ITask

    protected override void Init()
    {
        _deviceData = _mainObject.GetComponent<PersistentData>();
        _gameModel = ((BubbleAgeManager)_mainController).GetModel("Game") as GameModel;
    }

    public void Execute()
    {
        object facebookId = _deviceData.GetProperty("facebook_id");

        if (FacebookAndroid.isSessionValid() && facebookId != null) 
        {
            StartCoroutine(getGifts(facebookId.ToString()));
        }
        else
        {
            Destroy(this);
        }

        complete(this);
    }

    private IEnumerator getGifts(string userId)
    {
        WWWForm requestForm = new WWWForm();
        requestForm.AddField("uid", userId);
        WWW requestCall = new WWW(((BubbleAgeManager)_mainController).apiConfig.GetConfigValue("FACEBOOK_APPREQUESTS_URL"), requestForm);

        yield return requestCall;

        try
        {
            XmlDocument xml = new XmlDocument();
            // A null resolver stops the parser from fetching external entities or DTDs.
            xml.XmlResolver = null;
            xml.LoadXml(requestCall.text);

            XmlNode appRequestsNode = xml.SelectSingleNode("AppRequests");
            // The list is assigned only after every request parses. A missing AppRequests node or
            // a parse exception leaves the previous list, and the exception propagates out of the
            // coroutine after the finally block runs.
            _gameModel.GiftsRecived = this.parseRequests(appRequestsNode.SelectNodes("request"));
        }
        finally
        {
            // Runs even when loading or parsing throws, so the component is always removed.
            Destroy(this);
        }
    }

    private List<GiftRecived> parseRequests(XmlNodeList requests)
    {
        List<GiftRecived> gotGifts = new List<GiftRecived>();

        if (Debug.isDebugBuild)
        {
            Debug.Log("Parse requests");
        }
   
        // Zero request nodes yield an empty list, which clears any earlier gifts.
        foreach (XmlNode request in requests)
        {
            GiftRecived giftRecived = new GiftRecived();
            // Each field assumes its node exists. A missing attribute or child throws
            // NullReferenceException, and a non-numeric gift_qty throws FormatException; either
            // one aborts the whole batch.
            giftRecived.requestId = request.Attributes.GetNamedItem("id").InnerText;
            giftRecived.label = request.SelectSingleNode("gift_name").InnerText;
            giftRecived.quantity = int.Parse(request.SelectSingleNode("gift_qty").InnerText);
            giftRecived.reciverName = request.SelectSingleNode("target_name").InnerText;
            giftRecived.reciverId = request.SelectSingleNode("target_uid").InnerText;
            giftRecived.senderName = request.SelectSingleNode("sender_name").InnerText;
            giftRecived.senderId = request.SelectSingleNode("sender_uid").InnerText;

            if (Debug.isDebugBuild)
            {
                Debug.Log(giftRecived.ToString());
            }

            gotGifts.Add(giftRecived);
        }
        return gotGifts;
    }
}
