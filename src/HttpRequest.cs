/*
 * Wraps one WWW download at a time and reports its outcome through properties plus the
 * OnRequestFinished callback. SendRequest starts the download, and Update polls it each frame
 * until it ends in an error, an empty response, success or a timeout. Each ending disposes the
 * request, clears p_loading and fires OnRequestFinished once, with p_error, p_errorMessage and
 * p_fileData already set.
 */
using System;
using UnityEngine;

public class HttpRequest : MonoBehaviour
{
    // HttpRequest params
    public System.Action OnRequestFinished = delegate { };
    float m_timeout;
    WWW m_wwwRequest;

    // Return values
    public bool p_loading { get; private set; }
    public RequestError p_error { get; private set; }
    public string p_errorMessage { get; private set; }
    public byte[] p_fileData { get; private set; }

    // Http request error handling
    public enum RequestError
    {
        NONE,
        EMPTY_RESPONSE,
        TIMEOUT,
        OTHER
    }

    // Init
    void Awake()
    {
        p_loading = false;
        p_errorMessage = null;
        p_fileData = null;
        p_error = RequestError.NONE;
    }

    // Check request status
    void Update()
    {
        if (m_wwwRequest != null)
        {
            // The timeout counts down by frame time from the value given to SendRequest, and it is
            // checked only when the request has neither failed nor finished.
            m_timeout -= Time.deltaTime;

            // Order matters: a transport error wins over completion, and an empty finished
            // response is told apart from a good one before the bytes are read.
            if (!string.IsNullOrEmpty(m_wwwRequest.error))
            {
                p_errorMessage = m_wwwRequest.error;
                p_error = RequestError.OTHER;
                p_loading = false;
                m_wwwRequest.Dispose();
                m_wwwRequest = null;
                p_fileData = null;
                OnRequestFinished();
            }
            else if (m_wwwRequest.isDone && (m_wwwRequest.bytesDownloaded <= 0 || m_wwwRequest.text == null))
            {
                p_errorMessage = "REQUEST EMPTY RESPONSE";
                p_loading = false;
                m_wwwRequest.Dispose();
                m_wwwRequest = null;
                p_fileData = null;
                p_error = RequestError.EMPTY_RESPONSE;
                OnRequestFinished();
            }
            else if (m_wwwRequest.isDone)
            {
                p_errorMessage = null;
                p_loading = false;
                // If reading the bytes throws, the error is recorded as OTHER and the callback
                // still fires.
                try
                {
                    p_fileData = m_wwwRequest.bytes;
                    p_error = RequestError.NONE;
                }
                catch (System.Exception e)
                {
                    p_errorMessage = e.Message;
                    p_error = RequestError.OTHER;
                }
                m_wwwRequest.Dispose();
                m_wwwRequest = null;
                OnRequestFinished();
            }
            else if (m_timeout < 0f)
            {
                p_errorMessage = "REQUEST TIMEOUT";
                p_loading = false;
                p_fileData = null;
                p_error = RequestError.TIMEOUT;
                m_wwwRequest.Dispose();
                m_wwwRequest = null;
                OnRequestFinished();
            }
        }
    }

    // Gets the post from write link
    public void SendRequest(string url, float timeout, WWWForm form = null)
    {
        // The timeout is in seconds, compared against summed Time.deltaTime; with a form the
        // request is a POST, otherwise a GET.
        m_timeout = timeout;
        p_error = RequestError.NONE;
        p_errorMessage = null;
        if (form != null)
        {
            m_wwwRequest = new WWW(url, form);
        }
        else
        {
            m_wwwRequest = new WWW(url);
        }
        p_loading = true;
    }
}
