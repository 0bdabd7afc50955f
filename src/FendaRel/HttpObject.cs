/*
 * Wraps a Unity WWW request that starts in the constructor and is driven by the owner calling
 * Update once per frame. Each Update adds the frame time, then ends the request on timeout, error
 * or completion. Ending fires the matching callback, then OnHttpFinish, then disposes the handle
 * and nulls it. Until then, OnHttpRequesting receives the current progress. Once the handle is
 * null, Update does nothing, so the end callbacks fire at most once.
 */
using System;
using UnityEngine;
using LitJson;
using FendaRel;

namespace FendaRel
{
    public class HttpObject
    {
        private Action<object> OnHttpFinish;
        public Action<string> OnHttpSucceed;
        public Action<string> OnHttpError;
        public Action<float> OnHttpRequesting;
        public Action<object> OnHttpTimeOut;
        private string m_strUrl;
        /// <summary>
        /// In seconds, counted with Time.deltaTime, so it follows scaled game time and stops
        /// advancing while timeScale is 0.
        /// </summary>
        private float m_fTimeout = 15;
        private float m_fTimeIndex;

        private WWW m_httpHandler;

        public HttpObject(string url, Action<object> httpFinish = null)
        {
            m_strUrl = url;
            OnHttpFinish = httpFinish;
            m_fTimeIndex = 0;
            m_httpHandler = new WWW(url);
        }

        public void Update()
        {
            if (m_httpHandler != null)
            {
                m_fTimeIndex += Time.deltaTime;
                // Timeout is tested before error and completion, so a response that lands in the
                // frame the limit is reached is reported as a timeout.
                if (m_fTimeIndex >= m_fTimeout)
                {
                    if (OnHttpTimeOut != null)
                        OnHttpTimeOut(this);
                    if (OnHttpFinish != null)
                        OnHttpFinish(this);
                    m_httpHandler.Dispose();
                    m_httpHandler = null;
                }
                else if (m_httpHandler.error != null)
                {
                    if (OnHttpError != null)
                        OnHttpError(m_httpHandler.error);
                    if (OnHttpFinish != null)
                        OnHttpFinish(this);

                    m_httpHandler.Dispose();
                    m_httpHandler = null;
                }
                else if (m_httpHandler.isDone && m_httpHandler.progress == 1)
                {
                    if (OnHttpSucceed != null)
                        OnHttpSucceed(m_httpHandler.text);
                    if (OnHttpFinish != null)
                        OnHttpFinish(this);

                    m_httpHandler.Dispose();
                    m_httpHandler = null;
                }
                else
                {
                    if (OnHttpRequesting != null)
                        OnHttpRequesting(m_httpHandler.progress);
                }
            }
        }
    }
}
