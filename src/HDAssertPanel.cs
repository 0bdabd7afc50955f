/*
 * A modal assert dialog: constructing it pauses the game by setting Time.timeScale to 0,
 * instantiates a UI prefab from Resources, and wires an alpha slider plus continue and quit
 * buttons. Continue destroys that dialog and restores the saved time scale; quit closes the
 * application.
 */
using UnityEngine;

class HDAssertPanel
{


    UILabel m_contentLab;

    UISlider m_slider;

    // 背景
    UISprite m_bgSprite;

    GameObject m_panelGO;

    /// <summary>
    /// The pause happens before the prefab load, so if the prefab is missing the game stays paused
    /// with nothing to resume it. The prefab must contain the label, background and slider paths
    /// used below, since their lookups are not null-checked.
    /// </summary>
    public HDAssertPanel()
    {
        PauseGame();

        var assertGO = Resources.Load<GameObject>("DebugUI/ui_assert_dialog");

        if (assertGO != null)
        {
            var goPanel = GameObject.Instantiate<GameObject>(assertGO);

            // OnButtonContinue destroys this dialog, not another one of the same name.
            goPanel.name = "AssertUI";
            m_panelGO = goPanel;

            var cameraTran = goPanel.transform;

            var centerTran = cameraTran.Find("Camera/Panel/centerAnchor/center");

            m_contentLab = centerTran.Find("ScrollView/grid/titleTemp/Lab1").GetComponent<UILabel>();

            m_bgSprite = centerTran.Find("di/di").GetComponent<UISprite>();

            m_slider = centerTran.Find("alphaSlider").GetComponent<UISlider>();

            m_slider.onChange.Add(new EventDelegate(OnValueChange));

            var continueBtnTransform = centerTran.Find("anniu/queding");
            if (continueBtnTransform != null)
                UIEventListener.Get(continueBtnTransform.gameObject).onClick += this.OnButtonContinue;

            var quitBtnTransform = centerTran.Find("anniu/quxiao");
            if (quitBtnTransform != null)
                UIEventListener.Get(quitBtnTransform.gameObject).onClick += this.OnButtonQuit;
        }
    }

    // 滑动条节点
    private void OnValueChange()
    {
        var value = m_slider.value;
        m_bgSprite.color = new Color(m_bgSprite.color.r, m_bgSprite.color.g, m_bgSprite.color.b, value);
    }

    float m_fTimeScaleTemp = 0;

    bool isPause = false;
    void PauseGame()
    {
        if (!isPause)
        {
            isPause = true;

            m_fTimeScaleTemp = Time.timeScale;

            Time.timeScale = 0;
        }

    }

    void ResumeGame()
    {
        if (isPause)
        {
            // A saved scale of 0 means time was already stopped when the dialog opened, for
            // instance under a second assert dialog, so 1 is restored instead to avoid staying
            // frozen.
            if (m_fTimeScaleTemp == 0)
            {
                m_fTimeScaleTemp = 1;
            }


            Time.timeScale = m_fTimeScaleTemp;
        }
    }

    public void SetContent(string content)
    {
        if (m_contentLab != null)
        {
            m_contentLab.text = content;
        }
    }

    // 继续游戏
    void OnButtonContinue(GameObject btn)
    {
        var go = m_panelGO;


        GameObject.Destroy(go);

        ResumeGame();
    }

    // 退出游戏
    void OnButtonQuit(GameObject btn)
    {
        Application.Quit();
    }
}
