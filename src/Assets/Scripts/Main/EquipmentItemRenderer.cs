using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An item in MainView's wardrobe: in the list of owned items, or worn in an equipment field
/// </summary>
public class EquipmentItemRenderer : ItemRenderer
{
    public Image icon;
    public Image clickBg;
    public Button button;
    public MainView mainView;

    /// <summary>
    /// Worn by the chosen role (shown in its equipment field)
    /// </summary>
    public bool IsEquiped { get; set; }

    Equipment data;

    public void SetData(Equipment data)
    {
        this.data = data;
        icon.sprite = mainView.GetEquipmentTexs().FirstOrDefault(x => x.name == "Equipment_" + data.id);
    }

    public Equipment GetData()
    {
        return data;
    }

    private void Start()
    {
        button.onClick.AddListener(OnButtonClick);
    }

    private void OnDestroy()
    {
        button.onClick.RemoveListener(OnButtonClick);
    }

    public void OnButtonClick()
    {
        // Selected after OnEquipmentItemClick, which clears every item's selection (through the tab mask)
        mainView.OnEquipmentItemClick(this);
        mainView.SetEquipmentItemsClickBgActive();
        clickBg.gameObject.SetActive(true);
        mainView.CurrentSelectedEquipmentId = data.id;

        // Its details and what can be done with it: OnEquipmentItemClick hides them, and nothing else shows them
        mainView.HandleEquipmentDetails(data);
        mainView.equipmentDes.text = data.description;
        mainView.equipmentDetails.SetActive(true);
        if (IsEquiped)
        {
            mainView.disboardBtn.gameObject.SetActive(true);
        }
        else if (UserManager.Instance.IsExistSameEquimentType(GameController.instance.ChooseModeID, data.id))
        {
            mainView.replaceBtn.gameObject.SetActive(true);
        }
        else
        {
            mainView.equipBtn.gameObject.SetActive(true);
        }
    }
}
