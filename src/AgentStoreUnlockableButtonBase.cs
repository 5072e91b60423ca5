/*
 * Base behaviour for one store item button. Awake resolves the shared store assets and the
 * button's child labels, then a subclass's Init assigns the unlockable and calls SetNameAndPrice
 * and SetupButtonImage. The label shows Equiped, Purchased or the price, read from the equip and
 * purchase ScriptableObjects, and UpdateStatus repaints it after that state changes. The icon is
 * downloaded through the cache controller from a URL picked by the current quality, and
 * QualityChanged reloads it when the QualityController reports a new level. Subclasses supply Init
 * and the equip callback, and report results through RequestError and RequestSuccess.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System;
using TMPro;


public abstract class AgentStoreUnlockableButtonBase : MonoBehaviour , IQualitySubscriber
{
    /// <summary>
    /// Set by the subclass's Init. The label, price, status and icon methods below read its id,
    /// cost, name or icon URLs, so they must not run before Init.
    /// </summary>
    public Unlockable unlockable;

    [HideInInspector]
    public DashboardAgentStoreEventDispatcher dashBoardAgentStoreEvent;

    [HideInInspector]
    public AgentStoreUnlockableCategory agentStoreUnlockableCategory;

    [HideInInspector]
    public AgentStoreUnlockablePurchases agentStoreUnlockablePurchases;

    [HideInInspector]
    public AgentStoreUserEquipUnlockables agentStoreUserEquipUnlockables;

    [HideInInspector]
    public DashboardAgentStoreEventDispatcher dashBoardAgentStorCategoryButtonChangeEvent;

    [HideInInspector]
    public DashboardAgentStoreController dashboardAgentStoreController;

    [HideInInspector]
    public RequestHandler requestHandler;

    private RobotMessagePanelController robotMessagePanelController;

    private TextMeshProUGUI textMesh;

    private TextMeshProUGUI textMeshUnlockableName;

    private Image textContainer;

    private GameObject selectedFrame;

    [HideInInspector]
    public Image buttonImage;

    //To support quality of 3D visor
    [HideInInspector]
    public Quality quality;

    int val;
    /// <summary>
    /// Implementations must assign unlockable before the label and icon methods run. The visor
    /// button also attaches its click listener here.
    /// </summary>
    public abstract void Init( Unlockable unlockable );

    /// <summary>
    /// Callback for an equip request. It receives the unlockable id, a success flag, and the error
    /// text and status code used on the failure path.
    /// </summary>
    public abstract void UserEquipLockableSuccess( string unlockableId , bool isSuccess , string errorMessage , int statusCode );

    public virtual void Awake()
    {
        val = UnityEngine.Random.Range( 0, 12000 );
        // Resources.Load returns the same loaded asset for the same path, so purchase and equip
        // state written by other store components that load these paths is seen here.
        agentStoreUnlockableCategory = Resources.Load<AgentStoreUnlockableCategory>( "ScriptableObjects/AgentStoreUnlockableCategories" );
        agentStoreUnlockablePurchases = Resources.Load<AgentStoreUnlockablePurchases>( "ScriptableObjects/AgentStoreUnlockablePurchases" );
        agentStoreUserEquipUnlockables = Resources.Load<AgentStoreUserEquipUnlockables>( "ScriptableObjects/AgentStoreUseEquipUnlockables" );
        dashBoardAgentStorCategoryButtonChangeEvent = Resources.Load<DashboardAgentStoreEventDispatcher>( "ScriptableObjects/DashboardAgentUnlockableButtonStatusChangeEvent");
        var dashboardHud = ReferenceManager.Instance.Find( "DashboardHud" );
        robotMessagePanelController = dashboardHud.GetComponent<RobotMessagePanelController>();
        // The prefab must have the children BG_Prize/Price, BG_Name/Name, SelectedFrame and
        // UISelector. If a child is missing, Find returns null and Awake throws.
        textMesh = gameObject.transform.Find( "BG_Prize" ).transform.Find( "Price" ).GetComponent<TextMeshProUGUI>();
        textMeshUnlockableName = gameObject.transform.Find( "BG_Name" ).transform.Find( "Name" ).GetComponent<TextMeshProUGUI>();
        textContainer = gameObject.transform.Find( "BG_Prize" ).GetComponent<Image>();
        selectedFrame = gameObject.transform.Find( "SelectedFrame" ).gameObject;
        buttonImage = transform.Find("UISelector").GetComponent<UnityEngine.UI.Image>();
        dashboardAgentStoreController = dashboardHud.GetComponent<DashboardAgentStoreController>();

        //Quality
        Singleton<QualityController>.Instance.Subscribe(this, gameObject);
        quality = Singleton<QualityController>.Instance.GetQuality();
        // Dims the icon to 20% alpha until downloadImage assigns a sprite and restores full white.
        buttonImage.color = new Color( 1, 1, 1, 0.2f );
    }

    /// <summary>
    /// int.Parse throws on a non-numeric cost. A cost equal to the balance counts as affordable:
    /// cost 150 with 150 credits returns true.
    /// </summary>
    public bool PlayerHasEnoughCreditsForUnlockable()
    {
        if ( int.Parse( unlockable.cost ) <= GetCurrentCredits())
        {
            return true;
        }
        return false;
    }


    /// <summary>
    /// Returns true when the unlockable's id is already in the purchase record.
    /// </summary>
    public bool IsUnlockableIsForPurchase()
    {
        return agentStoreUnlockablePurchases.IsUnlockbleAlreadyPurchased( unlockable.id );
    }



    public int GetCurrentCredits()
    {
        return Singleton<Data>.Instance.currentStatistics.credits;
    }

    private bool IsPurchased( string unlockableId )
    {
        return agentStoreUnlockablePurchases.IsUnlockbleAlreadyPurchased( unlockableId );
    }

    private bool IsEquiped( string unlockableId )
    {
        return agentStoreUserEquipUnlockables.IsUnlockbleEquiped( unlockableId );
    }

    /// <summary>
    /// Does nothing when the name label component was not found in Awake. After repainting, the
    /// scale is reset to one.
    /// </summary>
    public void SetNameAndPrice(Unlockable unlockable)
    {
        if(textMeshUnlockableName == null)
        {
            return;
        }
        textMeshUnlockableName.text = unlockable.name;
        SetStatusLabel();
        transform.localScale = new Vector3(1f, 1f, 1f);
    }


    public void RequestError( string message , int statusCode , string categoryName )
    {
        // Logs the category, message and status code as one step string, then shows the message in
        // the robot panel if that controller was found.
        Singleton<JavaScriptCommunicator>.Instance.CacheStep( categoryName + "  -:-" + message + "  Code : " + statusCode);
        if ( robotMessagePanelController != null )
        {
            robotMessagePanelController.SetMessage( message );
            robotMessagePanelController.Show();
        }
    }

    public void RequestSuccess( string message , string categoryName)
    {
        Singleton<JavaScriptCommunicator>.Instance.CacheStep(categoryName + "  -:-" + message);
        // Raises the status-change event with this button's unlockable so that listeners can
        // repaint after the equip state changed.
        dashBoardAgentStorCategoryButtonChangeEvent.Raise(unlockable);
    }


    public bool IsPriceIsZero()
    {
        // Zero and negative costs both count as free: a cost of "-5" returns true.
        if ( int.Parse( unlockable.cost ) <= 0 )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Does the same repaint as SetNameAndPrice, but without the null check on the name label.
    /// </summary>
    public void UpdateStatus()
    {
        textMeshUnlockableName.text = unlockable.name;
        SetStatusLabel();
        transform.localScale = new Vector3(1f, 1f, 1f);
    }

    private void SetStatusLabel()
    {
        // Equipped is checked first, so an item that is both equipped and purchased shows Equiped
        // and the selection frame.
        if ( IsEquiped( unlockable.id ) )
        {
            textMesh.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Equiped");
            textContainer.color = SyneZa.BMColor.DarkGreyPanelAlpha();
            textMesh.color = Color.white;
            selectedFrame.SetActive( true );
        }
        else if ( IsPurchased( unlockable.id ) )
        {
            textMesh.text = Singleton<LocalizationManager>.Instance.GetCurrentTranslation("Purchased");
            textContainer.color = SyneZa.BMColor.DarkGreyPanelAlpha();
            textMesh.color = SyneZa.BMColor.WhiteAlpha();
            selectedFrame.SetActive( false );
        }
        else
        {
            // The TextMeshPro rich-text tag draws sprite 0 of the sprite asset before the cost.
            // For example, a cost of 200 shows that sprite followed by " 200".
            textMesh.text = "<sprite=0>" + " "+ unlockable.cost;
            textContainer.color = SyneZa.BMColor.DarkGreyPanelAlpha();
            textMesh.color = SyneZa.BMColor.SystemBlue();
            selectedFrame.SetActive( false );
        }

    }

    //Quality
    public void SetupButtonImage()
    {
        // Nothing loads when the medium-quality URL is empty, even at Low quality, which uses
        // icon_lq_url. High and Medium both load icon_mq_url.
        if (unlockable.icon_mq_url.Length > 0)
        {
            if (quality == Quality.High )
            {
                StartCoroutine(downloadImage(unlockable.icon_mq_url ));
            }
            if( quality == Quality.Low)
            {
                StartCoroutine(downloadImage(unlockable.icon_lq_url ));
            }
            if(quality == Quality.Medium)
            {
                StartCoroutine(downloadImage(unlockable.icon_mq_url ));
            }
        }

    }

    public void QualityChanged(Quality quality)
    {
        // Ignoring an unchanged level avoids starting the download again.
        if (this.quality == quality)
        {
            return;
        }
        this.quality = quality;
        SetupButtonImage();
    }

    IEnumerator downloadImage(string url )
    {
        // The 4x4 size is only a starting size, because LoadImageIntoTexture resizes the texture
        // to the downloaded image.
        Texture2D tex = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        switch (quality)
        {
            case Quality.High:
                tex.filterMode = FilterMode.Trilinear;
                tex.anisoLevel = 8;
                break;
            case Quality.Medium:
                tex.filterMode = FilterMode.Bilinear;
                tex.anisoLevel = 4;
                break;
            case Quality.Low:
                // Low uses point filtering and leaves the texture's default aniso level.
                tex.filterMode = FilterMode.Point;
                break;
        }

        bool fromCache = false;
        // CheckCache returns the address to load and sets fromCache when that address is a cached
        // copy. Only fresh downloads that finished without an error are saved back to the cache.
        WWW www = new WWW(Singleton<CacheController>.Instance.CheckCache(url, ref fromCache));
        yield return www;
        if (!fromCache && string.IsNullOrEmpty(www.error))
        {
            Singleton<CacheController>.Instance.SaveInCache(url, www);
        }
        www.LoadImageIntoTexture(tex);

        // The sprite covers the whole texture with a centred pivot. Setting the colour to white
        // removes the dimming applied in Awake.
        Sprite sprite = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
        buttonImage.color = Color.white;
        buttonImage.sprite = sprite;
    }
}
