using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps a list of favourite camera targets as buttons in the container, matched by the target's
/// name.
/// </summary>
public class Favourites : MonoBehaviour
{
    public GameObject FavButton;
    public Transform Container;
    public Sprite minusImage, plusImage;

    CameraControl cam;
    Transform oldTarget;

    private void Start()
    {
        cam = Camera.main.GetComponent<CameraControl>();

        // The sprite shown at start becomes the plus image and overwrites any value set in the
        // inspector.
        plusImage = GetComponent<Image>().sprite;
    }

    private void Update()
    {
        // The button icon is only refreshed when the camera target changes.
        if (cam.GetTarget() != oldTarget)
        {
            SetImage();
            oldTarget = cam.GetTarget();
        }
    }

    /// <summary>
    /// If target is already a favourite, it removes it; otherwise adds it to the users list of favourites
    /// </summary>
    public void ToggleFavourite()
    {
        Transform target = cam.GetTarget();

        Transform existingFavourite = null;
        for (int i = 0; i < (Container.childCount); i++)
        {
            // Each favourite button's first child holds its label, and the label text is the key,
            // so two objects with the same name count as one favourite.
            if (Container.GetChild(i).GetChild(0).GetComponent<Text>().text == target.name)
            {
                existingFavourite = Container.GetChild(i);
            }
        }
        if (existingFavourite == null)
        {
            AddFavourite(target);
            SetImage(false);
        } else
        {
            RemoveFavourite(existingFavourite);
            SetImage(true);
        }

    }


    public void AddFavourite(Transform obj)
    {
        Button ButtonObj = Instantiate(FavButton, Container).GetComponent<Button>();

        // label the button
        ButtonObj.transform.GetChild(0).GetComponent<Text>().text = obj.name;

        // The listener holds the object's transform; if that object is destroyed, clicking the
        // button passes a destroyed target.
        ButtonObj.onClick.AddListener(delegate
        {
            cam.SetTarget(obj);
        });

        // The second child of the button is its remove button.
        Button RemoveButtonObj = ButtonObj.transform.GetChild(1).GetComponent<Button>();
        RemoveButtonObj.onClick.AddListener(delegate
        {
            RemoveFavourite(ButtonObj.transform);
            // The star changes only when the focused target is the one removed.
            if (obj == cam.GetTarget()) { SetImage(true); }
        });
    }

    public void RemoveFavourite(Transform obj)
    {
        // A transform carrying a Button is the list entry itself; any other transform is treated
        // as a scene object and looked up by name.
        if (obj.GetComponent<Button>())
        {
            Destroy(obj.gameObject);
        }
        else
        {
            for (int i = 0; i < (Container.childCount); i++)
            {
                if (Container.GetChild(i).GetChild(0).GetComponent<Text>().text == obj.name)
                {
                    Destroy(Container.GetChild(i).gameObject);
                    break;
                }
            }
        }
    }

    public bool IsAFavourite(Transform target)
    {
        for (int i = 0; i < (Container.childCount); i++)
        {
            if (Container.GetChild(i).GetChild(0).GetComponent<Text>().text == target.name)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Sets the star fav button image to minus if a favourite is being focused on; otherwise set it to plus.
    /// This way, the user can see if they have favourited a view or not
    /// </summary>
    public void SetImage()
    {
        if (IsAFavourite(Camera.main.GetComponent<CameraControl>().GetTarget()))
        {
            GetComponent<Image>().sprite = minusImage;
        }
        else
        {
            GetComponent<Image>().sprite = plusImage;
        }
    }

    private void SetImage(bool plus)
    {
        if (plus)
        {
            GetComponent<Image>().sprite = plusImage;
        }
        else
        {
            GetComponent<Image>().sprite = minusImage;
        }
    }
}
