// The clan part of the main menu as the scene holds it: the request paths of the server managers, and the
// clan panel tree (com.clans.UI) with its references, button labels and the row prefabs its panels instantiate.
using System;
using System.Linq;
using System.Reflection;
using com.clans.server;
using com.clans.support;
using com.clans.UI;
using SendToDB = com.ixnenor.mazemilitia.SendToDB;
using UnityEngine;
using UnityEngine.UI;

public static class Clans
{
    // Clan logos a clan's icon id may pick (blank art).
    public const int LogoCount = 8;

    // The game's server routes each request by the name of the inspector field that holds its path:
    // every inspector string field of these managers is set to its own name.
    public static void Configure(ClanManager clans, UserManager users, SendToDB sendToDB)
    {
        foreach (MonoBehaviour manager in new MonoBehaviour[] { clans, users, sendToDB })
        {
            if (manager == null)
            {
                continue;
            }
            foreach (FieldInfo field in manager.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (field.FieldType == typeof(string) && field.GetCustomAttribute<HideInInspector>() == null)
                {
                    field.SetValue(manager, field.Name);
                }
            }
        }
    }

    // The clan UI root (UIManager with the start, header and clan panels; the clan panel inactive until the
    // menu opens it) and the clan logo catalogue, under parent.
    public static UIManager BuildPanel(Transform parent = null)
    {
        GameObject root = new GameObject("ClanUI");
        root.SetActive(false);
        root.transform.SetParent(parent, false);
        ClanSupport support = root.AddComponent<ClanSupport>();
        for (int i = 0; i < LogoCount; i++)
        {
            support.ClanLogo.Add(Resources.Load<Sprite>("ClanLogo/" + i));
        }
        UIManager ui = root.AddComponent<UIManager>();
        Fill(ui);
        ClanPanel clan = ui.clanPanel;
        clan.createClanPanel.createClanPrice = 500;
        clan.topClanPanel.topClanBasePanel.topClanRange = 10;
        clan.topClanPanel.topClanBasePanel.topClanPrefab = Prefab<TopClanPrefab>();
        clan.topClanPanel.topClanDetailPanel.topclanDetailMemberPrefab = Prefab<TopClanDetailMemberPrefab>();
        clan.myClanPanel.myClanMemberPanel.myClanMemberPrefab = Prefab<MyClanMemberPrefab>();
        clan.myClanWarPanel.myClanWarMemberPrefab = Prefab<ClanWarMemberPrefab>();
        clan.myClanWarPanel.myClanWarMemberPrefab.GetComponent<ClanWarMemberPrefab>().OnlineStatusImage.gameObject.SetActive(false);
        GameObject logos = new GameObject("LogoView");
        logos.transform.SetParent(clan.createClanPanel.transform, false);
        CreateClanLogoView logoView = logos.AddComponent<CreateClanLogoView>();
        Fill(logoView);
        logoView.CreatePanellogoPrefab = Prefab<CreateLogoPrefab>(typeof(Image));
        clan.joinClanPanel.SetQuickJoinButtonText("Quick Join");
        // the war timer's hour and minute choices
        clan.myClanWarPanel.hourDropdown.AddOptions(Enumerable.Range(0, 24).Select(hour => hour.ToString("00")).ToList());
        clan.myClanWarPanel.minuteDropdown.AddOptions(Enumerable.Range(0, 60).Select(minute => minute.ToString("00")).ToList());
        clan.myClanWarPanel.QuickFetchButton.transform.GetChild(0).GetComponent<Text>().text = "Fetch Players";
        foreach (Component closed in new Component[] { clan, clan.joinClanPanel, clan.myClanPanel, clan.createClanPanel, clan.myClanWarPanel, clan.topClanPanel.topClanDetailPanel })
        {
            closed.gameObject.SetActive(false);
        }
        root.SetActive(true);
        return ui;
    }

    // A row prefab: an asset holding T (and an extra component) and its filled fields.
    static GameObject Prefab<T>(Type extra = null) where T : Component
    {
        string path = "Clans/" + typeof(T).Name;
        Resources.AddPrefab(path, () =>
        {
            GameObject go = new GameObject(typeof(T).Name);
            if (extra != null)
            {
                go.AddComponent(extra);
            }
            Fill(go.AddComponent<T>());
            return go;
        });
        return Resources.Load<GameObject>(path);
    }

    // Each empty serialized reference gets a child object of its own: a panel is filled in turn, a button
    // gets its label (the Text child the panels read), a prefab field is left to BuildPanel.
    static void Fill(Component component)
    {
        Scenes.Fill(component, field =>
        {
            if (field.FieldType == typeof(GameObject) && field.Name.EndsWith("Prefab", StringComparison.Ordinal))
            {
                return null;
            }
            UnityEngine.Object child = Scenes.New(field.FieldType, field.Name, component.transform);
            if (child is Button || child is Dropdown)
            {
                Text text = Scenes.Child<Text>((Component)child, "Label");
                if (child is Dropdown)
                {
                    ((Dropdown)child).captionText = text;
                }
            }
            else if (child is MonoBehaviour && field.FieldType.Assembly == typeof(ClanPanel).Assembly)
            {
                Fill((Component)child);
            }
            return child;
        });
    }
}
