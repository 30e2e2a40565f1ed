/*
 * Start panel whose register and login buttons are each found by path under "Bttom"; each button
 * closes this panel and opens LoginPanel.
 */
using UnityEngine;
using UnityEngine.UI;

public class HomePanel : UIView
{
    Button registerBtn;
    Button LoginBtn;

    public override void Init()
    {
        // The path must match the child names exactly; a missing child makes Find return null and
        // this line throw.
        registerBtn = transform.Find("Bttom/RegisterBtn").GetComponent<Button>();
        registerBtn.onClick.AddListener(() =>
        {
            Close();
            UIManger.Instance.OpenPanel<LoginPanel>().Open();
        });
        LoginBtn = transform.Find("Bttom/LoginBtn").GetComponent<Button>();
        LoginBtn.onClick.AddListener(() =>
        {
            Close();
            UIManger.Instance.OpenPanel<LoginPanel>().Open();
        });       
    }
}
