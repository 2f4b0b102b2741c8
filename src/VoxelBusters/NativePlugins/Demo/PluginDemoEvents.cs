/*
 * Declares serialized inspector settings for several native plugin demo components: notifications,
 * social sharing and web views. Each class derives from NPDisabledFeatureDemo and adds only fields
 * here, with no methods of its own.
 */
using UnityEngine;
using VoxelBusters.Utility;


namespace VoxelBusters.NativePlugins.Demo
{
    public class NotificationDemo : NPDisabledFeatureDemo
    {
        [SerializeField, EnumMaskField(typeof(NotificationType))]
        private NotificationType    m_notificationType;
        /// <summary>
        /// Non-generic ArrayList created at declaration, so it starts empty rather than null, and
        /// its elements are untyped objects.
        /// </summary>
        private System.Collections.ArrayList
                                    m_scheduledNotificationIDList = new System.Collections.ArrayList();
    }

    public class TwitterDemo : NPDisabledFeatureDemo
    {
        [SerializeField]
        private Texture2D           m_shareImage;
        /// <summary>
        /// These initializers are defaults only: Unity replaces them with any value saved in the
        /// inspector.
        /// </summary>
        [SerializeField]
        private string              m_shareMessage  = "this is what I wanted to share";
        [SerializeField]
        private string              m_shareURL      = "http://www.voxelbusters.com";
    }

    public class WebViewDemo : NPDisabledFeatureDemo
    {
        [SerializeField]
        string                      m_url;
        [Multiline(6), SerializeField]
        string                      m_HTMLString;
        [SerializeField]
        string                      m_javaScript;
        [SerializeField]
        string                      m_evalString;
        /// <summary>
        /// Starts with three schemes; an inspector-saved array replaces this default.
        /// </summary>
        [SerializeField]
        private string[]            m_schemeList    = new string[] { "unity", "mailto", "tel" };

    }

    public class RemoteNotificationTest : NPDisabledFeatureDemo
    {
        [SerializeField]
        [EnumMaskField(typeof(NotificationType))]
        private NotificationType	m_notificationType;

    }

}
