/*
 * Checks equipment: stat bonuses, where items sit on the head or body, the crown hiding hats,
 * unequipping, and repository lookups and star-weighted draws. Item builds an inactive prefab,
 * fills it, registers it under "Equipments/<id>" and adds it to GameController's repository, so
 * Arena.Build must run first. Wear instantiates from the repository and equips the copy, so the
 * prefab itself is never worn.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class EquipmentTests : GameTest
{
    /// <summary>
    /// The panda's own place for a hat, used instead of the item's default.
    /// </summary>
    static readonly Vector3 PandaHat = new Vector3(0f, 0.4f, 0.1f);

    /// <summary>An item prefab of the repository, placed for the panda (1002) unless noted.</summary>
    static T Item<T>(int id, EquipmentType type, int stars, ObjectProperty property, bool forPanda = true) where T : Equipment
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        T item = go.AddComponent<T>();
        item.id = id;
        item.equipmentType = type;
        item.starLevel = stars;
        item.property = property;
        // Roles without an entry of their own use this default of 0.2 up at scale one.
        item.defaultTransform = new EquipmentTransformData { position = new Vector3(0f, 0.2f, 0f), scale = Vector3.one };
        // Only items made forPanda carry an entry, and that entry applies only to role 1002.
        item.equipmentTransforms = forPanda
            ? new[] { new EquipmentTransformData { id = 1002, position = PandaHat, rotation = new Vector3(0f, 0f, 10f), scale = new Vector3(1.2f, 1.2f, 1.2f) } }
            : new EquipmentTransformData[0];
        Engine.Fill(item);
        Engine.Register("Equipments/" + id, go);
        GameController.instance.equipmentRepository.allEquipments.Add(item);
        return item;
    }

    static Equipment Wear(int id, PlayerObject player)
    {
        // Equips a copy, so the repository prefab keeps its state across calls.
        Equipment item = Object.Instantiate(GameController.instance.equipmentRepository.GetById(id));
        item.Equip(player);
        return item;
    }

    [Fact]
    public void EquippedItemsAddTheirStatsAndSitOnTheRolesHeadOrBodyTheCrownHidesTheHatsAndUnequipTakesThemOff()
    {
        Arena.Build();
        Item<ChefHat>(1, EquipmentType.Hat, 1, new ObjectProperty { PowerLevel = 2 });
        Item<Trousers>(2, EquipmentType.Clothes, 2, new ObjectProperty { VelocityLevel = 1 }, false);
        Crown crownPrefab = Item<Crown>(99, EquipmentType.Hat, 0, new ObjectProperty());
        PlayerObject panda = Arena.Spawn(1002, 1, Vector3.zero);
        int power = panda.GetData().GetPower(0);
        int velocity = panda.GetData().GetVelocity();

        Equipment hat = Wear(1, panda);
        Equipment trousers = Wear(2, panda);
        // Each bonus is added once: the chef hat adds 2 power and the trousers add 1 velocity.
        Assert.Equal(power + 2, panda.GetData().GetPower(0));
        Assert.Equal(velocity + 1, panda.GetData().GetVelocity());
        Assert.Same(panda.APRController.GetARPHead().transform, hat.transform.parent);
        Assert.Equal(PandaHat, hat.transform.localPosition);
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), hat.transform.localScale);
        // The trousers have no panda entry, so they sit on the body at the default place.
        Assert.Same(panda.APRController.GetAPRBody().transform, trousers.transform.parent);
        Assert.Equal(new Vector3(0f, 0.2f, 0f), trousers.transform.localPosition);
        Assert.Equal(new[] { hat, trousers }, panda.Equipments);

        panda.WearCrown(crownPrefab);
        Crown crown = panda.APRController.GetARPHead().transform.GetComponentsInChildren<Crown>().Single();
        // The crown hides only the hat, and the clothes stay shown.
        Assert.False(hat.gameObject.activeSelf);
        Assert.True(trousers.gameObject.activeSelf);
        panda.ShowHat();
        Engine.Frame();
        // `Assert.False(crown)` uses Unity's object test, which is false only after the destroy
        // that ShowHat started has taken effect in the next frame.
        Assert.False(crown);
        Assert.True(hat.gameObject.activeSelf);

        hat.Unequip(panda);
        Engine.Frame();
        // Unequipping removes the bonus and leaves only the trousers in the list. After the frame,
        // the hat itself is destroyed.
        Assert.Equal(power, panda.GetData().GetPower(0));
        Assert.Equal(new[] { trousers }, panda.Equipments);
        Assert.False(hat);
    }

    [Fact]
    public void EveryKindOfItemGoesOnItsPartAtItsRolesPlaceOrItsDefault()
    {
        Arena.Build();
        // The dog (1001) has no entry in any item, and the chef hat's entry is for 1002, so every
        // item falls back to the default place.
        PlayerObject dog = Arena.Spawn(1001, 1, Vector3.zero);
        Transform head = dog.APRController.GetARPHead().transform;
        Transform body = dog.APRController.GetAPRBody().transform;
        Item<CowboyHat>(1, EquipmentType.Hat, 1, new ObjectProperty(), false);
        Item<Tricorne>(2, EquipmentType.Hat, 1, new ObjectProperty(), false);
        Item<SafetyHelmet>(3, EquipmentType.Hat, 1, new ObjectProperty(), false);
        Item<DogChain>(4, EquipmentType.Clothes, 1, new ObjectProperty(), false);
        Item<ChefHat>(5, EquipmentType.Hat, 1, new ObjectProperty());

        foreach ((int id, Transform part) in new[] { (1, head), (2, head), (3, head), (4, body), (5, head) })
        {
            Equipment item = Wear(id, dog);
            Assert.Same(part, item.transform.parent);
            Assert.Equal(new Vector3(0f, 0.2f, 0f), item.transform.localPosition);
        }
        // Equipments keeps the order the items were worn in.
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, dog.Equipments.Select(e => e.id));
    }

    [Fact]
    public void TheRepositoryFindsItemsByIdAndTypeAndDrawsThemByTheStarOdds()
    {
        Arena.Build();
        EquipmentRepository repository = GameController.instance.equipmentRepository;
        Item<ChefHat>(1, EquipmentType.Hat, 1, new ObjectProperty());
        Item<Trousers>(2, EquipmentType.Clothes, 2, new ObjectProperty());
        Item<CowboyHat>(3, EquipmentType.Hat, 3, new ObjectProperty());

        Assert.Equal(2, repository.GetById(2).id);
        // An id that is not in the repository gives null.
        Assert.Null(repository.GetById(7));
        // Only hats are returned, in the order they were added.
        Assert.Equal(new[] { 1, 3 }, repository.GetEquipmentsByType(EquipmentType.Hat).Select(e => e.id));
        Assert.Equal(EquipmentType.Clothes, repository.GetEquipmentTypeById(2));

        // Sized 4 so it can be indexed by star levels 1 to 3.
        int[] drawn = new int[4];
        for (int i = 0; i < 4000; i++)
        {
            drawn[repository.GetEquipmentByProbability().starLevel]++;
        }
        // The test expects shares near 0.09, 0.24 and 0.67, each within ±0.02. For the 0.09 share,
        // 4000 draws give a spread of about 0.0045, so the bounds sit about four spreads out.
        Assert.InRange(drawn[3] / 4000.0, 0.07, 0.11);
        Assert.InRange(drawn[2] / 4000.0, 0.22, 0.26);
        Assert.InRange(drawn[1] / 4000.0, 0.65, 0.69);
    }
}
