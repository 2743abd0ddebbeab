using UnityEngine;
using UnityEngine.SceneManagement;

public class WebViewTest : MonoBehaviour {


    public string m_url = "https://pages.example/examplepage/100000000000000";

    /// <summary>
    /// Goes through ZenvotiaBrowser so the fixed title and the localized back label apply.
    /// </summary>
    public void OpenWebView()
    {
        ZenvotiaBrowser.OpenURL(m_url);
    }

}
