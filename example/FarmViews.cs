// The example scene's UI views, built in code as the engine would load them: the husbandry and feeder panels with
// every reference their controllers look up, the two tooltips and the interaction prompt.
using System;
using System.Collections.Generic;
using System.Linq;
using ElleLia.Core.UI.Data;
using ElleLia.Core.UI.Logic;
using ElleLia.VF.Breeding.Data;
using ElleLia.VF.Breeding.Presentation;
using ElleLia.VF.Construction.Presentation;
using ElleLia.VF.Items.Presentation;
using ElleLia.VF.Settlement.Data;
using ElleLia.VF.Settlement.Presentation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace ElleLia.VF.Breeding.Example
{
    /// <summary>
    /// Builds the views under one UI root, detached until every reference is set, then puts it in the scene.
    /// </summary>
    internal class FarmViews
    {
        /// <summary>
        /// The husbandry panel's view root; FarmScene passes it to CreatePanel together with
        /// HusbandryElements and the two tooltips.
        /// </summary>
        public GameObject HusbandryView { get; }
        public UiElement[] HusbandryElements { get; }
        public GameObject FeederView { get; }
        public UiElement[] FeederElements { get; }
        public UiElement TextTooltip { get; }
        public UiElement ItemsTooltip { get; }
        public UiElement Prompt { get; }

        /// <summary>
        /// Shared by all three worker lists: each list gets one sort label per attribute, and each
        /// row gets one level text and one focus mark per attribute.
        /// </summary>
        private readonly List<SettlerAttributeDefinitionSO> _attributes;

        public FarmViews(Transform p_sceneRoot, List<SettlerAttributeDefinitionSO> p_attributes)
        {
            _attributes = p_attributes;
            // The UI root has no parent while everything under it is built; it is moved under the
            // scene root only at the end of the constructor.
            Transform root = Node("UI", null).transform;

            HusbandryView = Node("Husbandry_Panel", root);
            Transform view = HusbandryView.transform;
            var breedingTab = Part<CanvasGroup>("Breeding_Tab", view);
            var buildingTab = Part<CanvasGroup>("Building_Tab", view);
            // Tab text, both tab buttons and both tab CanvasGroups are registered under their
            // object names, which are the keys the element exposes.
            UiElement tabs = Element("Tabs", view, Text("Tab_Text", view), TabButton("Breeding_Tab_Button", view), TabButton("Building_Tab_Button", view), breedingTab, buildingTab);

            // This node has the same name as the element built from it, so Element puts that
            // UiElement on this node instead of creating a child.
            Transform header = Node("Breeding_Header", breedingTab.transform).transform;
            Button available = Button("Available_Animals_Button", header);
            Button purchase = Button("Purchase_Animals_Button", header);
            var availableGroup = Part<CanvasGroup>("Available_Group", breedingTab.transform);
            var purchaseGroup = Part<CanvasGroup>("Purchase_Group", breedingTab.transform);
            // Available_Text sits under the purchase button with "Buy", and Purchase_Text under
            // the available button with "Owned". Both scroll groups are siblings of the groups,
            // under the breeding tab.
            UiElement breeding = Element("Breeding_Header", header, Text("Husbandry_Name_Text", header), Part<Image>("Animals_Amount_Icon", header),
                Text("Animals_Amount_Text", header), Text("Silver_Amount_Text", header), available, purchase,
                Text("Available_Text", purchase.transform, "Buy"), Text("Purchase_Text", available.transform, "Owned"), availableGroup, purchaseGroup,
                Part<CanvasGroup>("Available_Group_Scroll", breedingTab.transform), Part<CanvasGroup>("Purchase_Group_Scroll", breedingTab.transform));

            // The animals list sorts by name, age and status, and the buy list by name, age and
            // cost. Each gets one row template.
            UiElement animals = SortedList<HusbandryUIAnimalListSortingController>("Animals_List", availableGroup.transform, AnimalSortingType.Name, AnimalSortingType.Age, AnimalSortingType.Status);
            AnimalRow(animals);
            UiElement buyList = SortedList<HusbandryUIBuyListSortingController>("Buy_List", purchaseGroup.transform, AnimalSortingType.Name, AnimalSortingType.Age, AnimalSortingType.Cost);
            BuyRow(buyList);

            // Summary has no Content child, so Row places its template directly under the element.
            UiElement summary = Element("Summary", breedingTab.transform);
            RectTransform summaryRow = Row("Summary_Item", summary, typeof(HusbandryUISummaryItemController), typeof(PointerElement));
            // The summary row's PointerElement is the one on the row itself, not on a child.
            summaryRow.GetComponent<HusbandryUISummaryItemController>().Set("_icon", Part<Image>("Icon", summaryRow))
                .Set("_amountText", Text("Amount_Text", summaryRow)).Set("_pointerElement", summaryRow.GetComponent<PointerElement>());

            GameObject productionGroup = Node("Production_Group", breedingTab.transform);
            // The production group is passed as one of the header's references as well as being
            // its parent.
            UiElement productionHeader = Element("Production_Header", productionGroup.transform, productionGroup);
            // The header row's icon and amount text are created but assigned to no controller
            // field; they exist only as children of the template.
            RectTransform headerRow = Row("Header_Item", productionHeader);
            Part<Image>("Icon", headerRow);
            Text("Amount_Text", headerRow);
            UiElement productions = Element("Productions", productionGroup.transform);
            ProductionRow(productions);

            Transform building = buildingTab.transform;
            // The empty-upgrade info text starts with "No upgrades available". The scrollbar and
            // both arrows are siblings under the building tab.
            UiElement buildingHeader = Element("Building_Header", building, Text("Work_Efficiency_Text", building), Text("Employed_Workers_Amount_Text", building),
                Text("Empty_Upgrade_List_Info", building, "No upgrades available"), Part<Scrollbar>("Workers_Scrollbar", building),
                Button("Workers_Up_Arrow", building), Button("Workers_Down_Arrow", building));
            UiElement upgrades = Element("Upgrades", building);
            RectTransform upgradeRow = Row("Upgrade_Row", upgrades, typeof(ConstructionUpgradeUiController));
            Button build = Button("Build_Button", upgradeRow, typeof(HusbandryUIUpgradeButtonController));
            // Each state is a child of the build button with its own CanvasGroup and a sprite
            // named after the state, e.g. "Upgrade_Bought".
            CanvasGroup State(string p_state)
            {
                GameObject image = Node($"{p_state}_Image", build.transform, typeof(CanvasGroup), typeof(Image));
                image.GetComponent<Image>().sprite = new Sprite($"Upgrade_{p_state}");
                return image.GetComponent<CanvasGroup>();
            }

            // The upgrade button controller gets the build button plus one image per state:
            // disabled, available and bought.
            var upgradeButton = build.GetComponent<HusbandryUIUpgradeButtonController>().Set("_button", build)
                .Set("_disabledImage", State("Disabled")).Set("_availableImage", State("Available")).Set("_boughtImage", State("Bought"));
            upgradeRow.GetComponent<ConstructionUpgradeUiController>().Set("_nameText", Text("Name_Text", upgradeRow))
                .Set("_costText", Text("Cost_Text", upgradeRow)).Set("_buildButton", build).Set("_upgradeButton", upgradeButton);
            // Twelve elements: the tabs, the breeding header, the two lists, summary, the
            // production header and rows, the building header, three worker lists and upgrades.
            HusbandryElements = new[]
            {
                tabs, breeding, animals, buyList, summary, productionHeader, productions, buildingHeader,
                WorkerList("Unemployed_List", building), WorkerList("Employed_Elsewhere_List", building), WorkerList("Employed_Here_List", building), upgrades
            };

            GameObject tooltip = Node("Text (Tooltip)", root);
            // The tooltip node and its element share a name, so the UiElement goes onto the
            // tooltip node itself.
            TextTooltip = Element("Text (Tooltip)", tooltip.transform, Text("Text", tooltip.transform));
            GameObject itemsTooltip = Node("Items_List (Tooltip)", root, typeof(ItemsListTooltip));
            ItemsTooltip = Element("Items_List (Tooltip)", itemsTooltip.transform);
            // The item row is a child of a "Content" node and is deactivated as a template. The
            // tooltip's _content points at that Content node through the row's parent.
            GameObject itemRow = Node("Item_Row", Node("Content", itemsTooltip.transform).transform, typeof(ItemsListTooltipElement));
            itemRow.GetComponent<ItemsListTooltipElement>().Set("_amountText", Text("Amount_Text", itemRow.transform))
                .Set("_iconImage", Part<Image>("Icon", itemRow.transform)).Set("_nameText", Text("Name_Text", itemRow.transform));
            itemRow.SetActive(false);
            itemsTooltip.GetComponent<ItemsListTooltip>().Set("_elementTemplate", itemRow.GetComponent<ItemsListTooltipElement>()).Set("_content", itemRow.transform.parent);

            FeederView = Node("Feeder_Panel", root);
            Transform feeder = FeederView.transform;
            // Each element name differs from "Feeder_Panel", so each becomes a new child. Its
            // references are created as siblings directly under the panel, not under the element.
            FeederElements = new[]
            {
                Element("Feeder_Header", feeder, Text("Title", feeder, "Feeder")),
                Element("Feed_Item", feeder, Part<Image>("Icon_Image", feeder), Text("Amount_Text", feeder), Text("Final_Amount_Text", feeder)),
                Element("Slider_Group", feeder, Button("Decrease_Arrow", feeder), Part<Slider>("Slider", feeder), Button("Increase_Arrow", feeder)),
                Element("Slider_Range", feeder, Text("Min_Text", feeder, "0"), Text("Max_Text", feeder)),
                Element("Submit", feeder, Button("Submit_Button", feeder))
            };

            GameObject prompt = Node("Interaction_Prompt", root);
            // Object name, input text and action text are the prompt's three references. The node
            // is deactivated right after, so the prompt starts hidden.
            Prompt = Element("Interaction_Prompt", prompt.transform, Text("Object Name", prompt.transform), Text("Input Text", prompt.transform), Text("Action Text", prompt.transform));
            prompt.SetActive(false);

            // worldPositionStays is false, so the UI keeps its local layout under the scene root.
            root.SetParent(p_sceneRoot, false);
        }

        /// <summary>
        /// Builds a sortable list: a Labels node with one label per sorting type, a sorting
        /// controller of type TSorting, then an empty Content node.
        /// </summary>
        private UiElement SortedList<TSorting>(string p_name, Transform p_parent, params AnimalSortingType[] p_labels) where TSorting : Component
        {
            UiElement list = Element(p_name, p_parent);
            Transform labels = Node("Labels", list.transform).transform;
            foreach (AnimalSortingType sorting in p_labels)
            {
                // Each label is named after its sorting type, e.g. "Cost_Label". Its text shows
                // the enum name, and its arrow is a separate child.
                GameObject label = Node($"{sorting}_Label", labels, typeof(Button), typeof(HusbandryUIAnimalSortingLabelRef));
                Text("Label", label.transform, sorting.ToString());
                label.GetComponent<HusbandryUIAnimalSortingLabelRef>().Set("_button", label.GetComponent<Button>())
                    .Set("_arrow", Node($"{sorting}_Arrow", label.transform).transform).Set("_sorting", sorting);
            }

            // The sorting controller is registered under the same name its object has.
            list.AddReference("Sorting_Controller", Part<TSorting>("Sorting_Controller", list.transform));
            // Content is created last and is found by name when Row later places the template in
            // it.
            Node("Content", list.transform);
            return list;
        }

        private static void AnimalRow(UiElement p_list)
        {
            // The sell and slaughter buttons each also carry a PointerElement; the icon and texts
            // are plain parts of the row.
            RectTransform row = Row("Animal_Row", p_list, typeof(HusbandryUIAnimalsListItem));
            row.GetComponent<HusbandryUIAnimalsListItem>().Set("_iconImage", Part<Image>("Icon", row)).Set("_nameText", Text("Name_Text", row))
                .Set("_ageText", Text("Age_Text", row)).Set("_statusText", Text("Status_Text", row))
                .Set("_sellBtn", Button("Sell_Button", row, typeof(PointerElement))).Set("_slaughterBtn", Button("Slaughter_Button", row, typeof(PointerElement)));
        }

        private static void BuyRow(UiElement p_list)
        {
            RectTransform row = Row("Buy_Row", p_list, typeof(HusbandryUIBuyListItem));
            row.GetComponent<HusbandryUIBuyListItem>().Set("_iconImage", Part<Image>("Icon", row)).Set("_nameText", Text("Name_Text", row))
                .Set("_ageText", Text("Age_Text", row)).Set("_valueText", Text("Value_Text", row)).Set("_buyBtn", Button("Buy_Button", row));
        }

        private static void ProductionRow(UiElement p_list)
        {
            RectTransform row = Row("Production_Row", p_list, typeof(HusbandryUIAnimalProduction));
            // The animal circle uses radius 60 and the resources group radius 30.
            Transform circle = Layout("Animals_Circle", row, 60f);
            Transform resources = Layout("Resources", row, 30f);
            // Three resource items are created under the resources group but not assigned to
            // fields; the controller only receives the group.
            for (int i = 1; i <= 3; i++)
            {
                ProductionItem($"Resource_{i}", resources);
            }

            // Young and adult items, each with its feed item, all sit in the animal circle.
            row.GetComponent<HusbandryUIAnimalProduction>().Set("_youngItem", ProductionItem("Young_Item", circle))
                .Set("_youngFeedItem", ProductionItem("Young_Feed_Item", circle)).Set("_adultItem", ProductionItem("Adult_Item", circle))
                .Set("_adultFeedItem", ProductionItem("Adult_Feed_Item", circle)).Set("_resourcesGroup", resources);
        }

        /// <summary>
        /// A radial layout: the radius grows and the items shrink with their number; the first item sits on top.
        /// </summary>
        internal static Transform Layout(string p_name, Transform p_parent, float p_radius)
        {
            // The curves key on item count. One item has distance 0, two items sit at p_radius,
            // and six at 1.5 times it: 60 and 90 for the animal circle. Scale goes from 1 at one
            // item to 0.5 at six, and the angle stays at 90.
            GameObject layout = Node(p_name, p_parent, typeof(HusbandryUIAnimalProductionLayout));
            layout.GetComponent<HusbandryUIAnimalProductionLayout>()
                .Set("_distanceCurve", new AnimationCurve(new Keyframe(1f, 0f), new Keyframe(2f, p_radius), new Keyframe(6f, p_radius * 1.5f)))
                .Set("_scaleCurve", new AnimationCurve(new Keyframe(1f, 1f), new Keyframe(6f, 0.5f)))
                .Set("_angleCurve", new AnimationCurve(new Keyframe(1f, 90f)));
            return layout.transform;
        }

        private static HusbandryUIAnimalProductionItem ProductionItem(string p_name, Transform p_parent)
        {
            // Frame, icon and amount text are children of the item; the PointerElement is on the
            // item itself.
            GameObject item = Node(p_name, p_parent, typeof(HusbandryUIAnimalProductionItem), typeof(PointerElement));
            item.GetComponent<HusbandryUIAnimalProductionItem>().Set("_iconFrame", Part<Image>("Frame", item.transform))
                .Set("_iconImage", Part<Image>("Icon", item.transform)).Set("_amountText", Text("Amount_Text", item.transform))
                .Set("_pointerElement", item.GetComponent<PointerElement>());
            return item.GetComponent<HusbandryUIAnimalProductionItem>();
        }

        private UiElement WorkerList(string p_name, Transform p_parent)
        {
            UiElement list = Element(p_name, p_parent);
            GameObject content = Node("Content", list.transform);
            // One sort label button per attribute, named from the attribute's Name, e.g.
            // "Strength_Label".
            Button[] labels = _attributes.Select(x => Button($"{x.Name}_Label", list.transform)).ToArray();
            // The sort order gets a new list copied from _attributes, so reordering it leaves the
            // shared list untouched.
            var controller = Part<WorkerBoardListUIController>("List_Controller", list.transform).Set("_toggleArrow", Button("Toggle_Arrow", list.transform))
                .Set("_content", content).Set("_nameLabel", Button("Name_Label", list.transform)).Set("_attributeLabels", labels)
                .Set("_sortAttributeOrder", new List<SettlerAttributeDefinitionSO>(_attributes));
            // The list controller is registered explicitly, since it is not passed to Element.
            list.AddReference("List_Controller", controller);
            // Content exists before Row is called, so the worker row template lands inside it.
            RectTransform row = Row("Worker_Row", list, typeof(Button), typeof(WorkerBoardSettlerReferences));
            // Each attribute gets a level text and a "*" focus mark; the focus reference is the
            // mark's GameObject.
            var attributes = _attributes.Select(x => new WorkerBoardAttributeReferences().Set("_level", Text($"{x.Name}_Level", row))
                .Set("_focus", Text($"{x.Name}_Focus", row, "*").gameObject)).ToArray();
            row.GetComponent<WorkerBoardSettlerReferences>().Set("_name", Text("Name_Text", row)).Set("_profession", Text("Profession_Text", row))
                .Set("_attributes", attributes).Set("_button", row.GetComponent<Button>());
            return list;
        }

        private static RectTransform Row(string p_name, UiElement p_list, params Type[] p_components)
        {
            // Looks only at direct children for one named "Content" and falls back to the list
            // itself, as for Summary or Upgrades.
            Transform content = p_list.transform.Cast<Transform>().FirstOrDefault(x => x.name == "Content") ?? p_list.transform;
            // The cast holds because Node always adds a RectTransform.
            var row = (RectTransform)Node(p_name, content, p_components).transform;
            // The row created here is registered as the list's template, together with the
            // transform that will hold it.
            p_list.SetRowTemplate(row, content);
            return row;
        }

        private static UiElement Element(string p_name, Transform p_parent, params Object[] p_references)
        {
            // When the parent already has the requested name, the UiElement is added to the
            // parent; otherwise it goes on a new child. Examples are "Breeding_Header" and the two
            // tooltips.
            UiElement element = p_parent.name == p_name ? p_parent.gameObject.AddComponent<UiElement>() : Part<UiElement>(p_name, p_parent);
            foreach (Object reference in p_references)
            {
                // References are keyed by each object's name, so two references with the same name
                // would share a key.
                element.AddReference(reference.name, reference);
            }

            return element;
        }

        private static Button TabButton(string p_name, Transform p_parent)
        {
            Button button = Button(p_name, p_parent, typeof(WorkerBoardTabButtonController));
            // The tab's selected mark is a "*" text child; the controller gets its GameObject.
            button.GetComponent<WorkerBoardTabButtonController>().Set("_button", button).Set("_selectedMark", Text("Selected", button.transform, "*").gameObject);
            return button;
        }

        private static Button Button(string p_name, Transform p_parent, params Type[] p_components) =>
            Node(p_name, p_parent, p_components.Prepend(typeof(Button)).ToArray()).GetComponent<Button>();

        private static TextMeshProUGUI Text(string p_name, Transform p_parent, string p_text = "")
        {
            var text = Part<TextMeshProUGUI>(p_name, p_parent);
            // Defaults to an empty string, so texts without a given value start blank.
            text.text = p_text;
            return text;
        }

        private static T Part<T>(string p_name, Transform p_parent) where T : Component => Node(p_name, p_parent, typeof(T)).GetComponent<T>();

        private static GameObject Node(string p_name, Transform p_parent, params Type[] p_components) =>
            FarmScene.Node(p_name, p_parent, p_components.Prepend(typeof(RectTransform)).ToArray());
    }
}
