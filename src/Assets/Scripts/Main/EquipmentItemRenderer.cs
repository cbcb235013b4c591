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

    private Equipment data;

    public void SetData(Equipment data)
    {
        this.data = data;
        ShowIcon();
    }

    public Equipment GetData()
    {
        return data;
    }

    private void Awake()
    {
        if (clickBg)
        {
            clickBg.gameObject.SetActive(false);
        }
        if (button == null)
        {
            button = GetComponent<Button>();
        }
        if (button)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    private void OnDestroy()
    {
        if (button)
        {
            button.onClick.RemoveListener(OnButtonClick);
        }
    }

    public void OnButtonClick()
    {
        MainView view = GetMainView();
        if (view == null || data == null)
        {
            return;
        }

        // selected
        view.SetEquipmentItemsClickBgActive();
        if (clickBg)
        {
            clickBg.gameObject.SetActive(true);
        }
        view.CurrentSelectedEquipmentId = data.id;

        view.OnEquipmentItemClick(this);

        ShowDetails(view);
    }

    /// <summary>
    /// The selected item's details, and the button for what can be done with it:
    /// remove it when worn, replace the worn one of its kind, or equip it
    /// </summary>
    private void ShowDetails(MainView view)
    {
        view.HandleEquipmentDetails(data);
        if (view.equipmentDes)
        {
            view.equipmentDes.text = data.description;
        }
        view.equipmentDetails.SetActive(true);

        int modelId = GameController.instance.ChooseModeID;
        UserManager userManager = Utils.Singleton<UserManager>.Instance;

        if (IsEquiped || userManager.GetEquipmentsById(modelId).Contains(data.id))
        {
            view.disboardBtn.gameObject.SetActive(true);
        }
        else if (userManager.IsExistSameEquimentType(modelId, data.id))
        {
            view.replaceBtn.gameObject.SetActive(true);
        }
        else
        {
            view.equipBtn.gameObject.SetActive(true);
        }
    }

    private void ShowIcon()
    {
        if (icon == null || data == null)
        {
            return;
        }

        string spriteName = "Equipment_" + data.id;
        Sprite sprite = null;

        MainView view = GetMainView();
        if (view != null && view.GetEquipmentTexs() != null)
        {
            sprite = view.GetEquipmentTexs().FirstOrDefault(x => x != null && x.name == spriteName);
        }
        if (sprite == null)
        {
            sprite = Resources.Load<Sprite>("Sprites/Lobby/Equipment/" + spriteName);
        }

        icon.sprite = sprite;
    }

    private MainView GetMainView()
    {
        if (mainView == null)
        {
            mainView = MainView.instance;
        }
        return mainView;
    }
}
