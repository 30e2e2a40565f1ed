/*
 * Save dialog for the design scene. Open copies the current solution name into the field. Save
 * writes the typed name back, or a generated default when the field is empty, and then asks the
 * user interface to save the solution.
 */
using UnityEngine.UI;

/// <summary>
/// 设计场景：保存窗口，输入方案名后保存
/// </summary>
public class SaveWithEditPanel : UIBase
{
    public InputField NameField;
    public Button SaveBtn;
    public Button CloseBtn;

    private void Start()
    {
        SaveBtn.onClick.AddListener(() =>
        {
            // 空名取与 SaveWithSolutionPanel 相同的默认名
            ShareMethods.currentProgramData.name = string.IsNullOrEmpty(NameField.text) ? ShareMethods.GetHouseLayoutSolutionDefName() : NameField.text;
            CUserInterface.userInterface.fnSaveProgramData();
        });
        CloseBtn.onClick.AddListener(Close);
    }

    public override void Open()
    {
        base.Open();
        NameField.text = ShareMethods.currentProgramData.name;
    }
}
