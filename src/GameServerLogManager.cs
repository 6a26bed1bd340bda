/*
 * Sends device event logs to a remote game-log server as form posts whose single field "reqData"
 * carries JSON. On start it asks for the advertising identifier asynchronously and sends the
 * "first" event only from that callback, so the id is already stored when the first post is built.
 * Each return from pause sends a "resume" event. The static SendInAppLog reuses the stored
 * AdvertisingID to post purchase details to the "payment" endpoint. The NetReq classes give the
 * JSON shapes, and JsonUtility writes their public fields under the same names.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Marked Serializable so JsonUtility writes it when it is nested as a field of a request body.
/// </summary>
[Serializable]
public class NetReqCommon
{
    /// <summary>
    /// The senders overwrite deviceId and adId, and set byEvent where needed; platform and project
    /// go out with these defaults.
    /// </summary>
    public string platform = "android";
    public string project = "pt";
    public string deviceId = "test";
    public string adId = string.Empty;
    public string byEvent = string.Empty;
}

[Serializable]
public class NetReqInAppLogData
{
    public string price = string.Empty;
    public string order_id = string.Empty;
    public string receipt = string.Empty;
}

[Serializable]
public class NetReqBody
{
    public NetReqCommon COMMON = new NetReqCommon();
}

public class NetReqBodyInAppLog
{
    public NetReqCommon COMMON = new NetReqCommon();
    public NetReqInAppLogData DATA = new NetReqInAppLogData();
}

public class GameServerLogManager : MonoBehaviour {

    public static readonly string Url = "https://gamelog.example/api/";
    public static string AdvertisingID;

	// Use this for initialization
	void Start () {
        Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
            AdvertisingID = advertisingId;
            // Starting the post inside the callback makes sure AdvertisingID has been assigned
            // before the body reads it.
            StartCoroutine(connectGameServer(true));
        });

        AppsFlyer.setAppsFlyerKey("APPSFLYER_DEV_KEY");
        AppsFlyer.setAppID("APPSFLYER_APP_ID");
        AppsFlyer.init("APPSFLYER_DEV_KEY");
    }

    void OnApplicationPause(bool pause)
    {
        // Only the resume side (pause == false) sends a log.
        if (pause == false)
            StartCoroutine(connectGameServer(false));
    }

    IEnumerator connectGameServer(bool isAppStart)
    {
        NetReqBody body = new NetReqBody();
        body.COMMON.byEvent = isAppStart ? "first" : "resume";
        body.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
        body.COMMON.adId = AdvertisingID;

        Debug.Log(JsonUtility.ToJson(body));

        WWWForm form = new WWWForm();
        form.AddField("reqData", JsonUtility.ToJson(body));

        WWW www = new WWW(Url, form);
        yield return www;

        // A failed post is only logged as a warning and is not retried.
        if (!www.isDone || !string.IsNullOrEmpty(www.error))
        {
            Debug.LogWarning(www.error);
        }
    }

    public static void SendInAppLog(string order_id, string price, string receipt)
    {
        NetReqBodyInAppLog logData = new NetReqBodyInAppLog();
        logData.COMMON.byEvent = string.Empty;
        logData.COMMON.deviceId = SystemInfo.deviceUniqueIdentifier;
        logData.COMMON.adId = AdvertisingID;

        logData.DATA.price = price;
        logData.DATA.order_id = order_id;
        logData.DATA.receipt = receipt;

        WWWForm form = new WWWForm();
        form.AddField("reqData", JsonUtility.ToJson(logData));

        Debug.Log(JsonUtility.ToJson(logData));
        // The post starts when the WWW object is constructed; its result is not read here.
        WWW www = new WWW(Url + "payment", form);
    }
}
