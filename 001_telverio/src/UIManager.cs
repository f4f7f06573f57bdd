/*
 * Routes UI events from one shared UIManager to the current screen and to registered listeners.
 * Balade, POI, Pack and Sponsor selections go to whichever single environment was last set. Update
 * completion goes to every registered BaseUpdateListener, and info text goes to every
 * InfosListener. Both listener lists reject duplicates, and the latest info text is cached so that
 * listeners registered later start with it. Callers reach the manager through Instance, which
 * creates it on first access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;

namespace telverio
{
  public class UIManager
  {
    /// <summary>
    /// Created on the first Instance access and then reused for every later access.
    /// </summary>
    private static UIManager _instance;

    /// <summary>
    /// Only one environment receives selections. A later SetCurrentUIEnvironnement call replaces
    /// the earlier one, and while this is null, every selection call does nothing.
    /// </summary>
    private OnItemSelectedListener _currentUIEnvironnement = null;
    private List<BaseUpdateListener> _baseUpdateListener = new List<BaseUpdateListener>();
    private List<InfosListener> _infosListener = new List<InfosListener>();

    /// <summary>
    /// Starts empty and holds the text most recently passed to SetInfosText, so a newly registered
    /// listener is shown the latest text at once.
    /// </summary>
    private string lastInfoTxt = string.Empty;

    public void RegisterBaseUpdateListener(BaseUpdateListener b)
    {
      if (!_baseUpdateListener.Contains(b))
      {
        _baseUpdateListener.Add(b);
      }
    }

    public void UnregisterBaseUpdateListener(BaseUpdateListener b)
    {
      if (_baseUpdateListener.Contains(b))
      {
        _baseUpdateListener.Remove(b);
      }
    }
    
    public void RegisterInfosListener(InfosListener b)
    {
      if (!_infosListener.Contains(b))
      {
        try
        {
          // The cached text is sent before the listener is added. If this call throws, the
          // exception is discarded and the listener is not registered, so it can try to register
          // again later.
          b.InfoUpdate(lastInfoTxt);
          _infosListener.Add(b);
        }
        catch (Exception)
        {

        }
      }
    }

    public void UnregisterInfosListener(InfosListener b)
    {
      if (_infosListener.Contains(b))
      {
        _infosListener.Remove(b);
      }
    }

    public static UIManager Instance
    {
      get
      {
        if (_instance == null)
        {
          _instance = new UIManager();
        }
        return _instance;
      }
    }

    public void OnUpdateFinished()
    {
      // Listeners are called in registration order before the activity launch. Nothing catches an
      // exception here, so a throwing listener ends the loop and the launch is skipped.
      foreach (BaseUpdateListener b in _baseUpdateListener)
      {
        b.BaseUpdate();
      }
      Main.mainActivityInterface.LaunchActivityUpdateAvailable();
    }

    public void SetCurrentUIEnvironnement(OnItemSelectedListener env)
    {
      _currentUIEnvironnement = env;
    }

    public void OnBaladeSelected(Balade b)
    {
      // Null selections are dropped here, so the environment never receives a null item.
      if (b == null)
      {
        return;
      }

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OnBaladeSelected(b);
      }
    }

    public void OnPOISelected(POI p)
    {
      if (p == null)
      {
        return;
      }

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OnPOISelected(p);
      }
    }

    public void OnPackSelected(Pack p)
    {
      if (p == null)
      {
        return;
      }

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OnPackSelected(p);
      }
    }

    public void OnSponsorSelected(Sponsor s)
    {
      if (s == null)
      {
        return;
      }

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OnSponsorSelected(s);
      }
    }

    private void OpenListOfBalades(List<int> balades)
    {
      if (balades == null)
        return;

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OpenListOfBalades(balades);
      }
    }

    private void OpenListOfPOIs(List<int> pois)
    {
      if (pois == null)
        return;

      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OpenListOfPOIs(pois);
      }
    }

    private void OpenListOfPacks(List<int> packs)
    {
      if (packs == null)
        return;
      
      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OpenListOfPacks(packs);
      }
    }

    private void OpenListOfSponsors(List<int> sponsors)
    {
      if (sponsors == null)
        return;
      
      if (_currentUIEnvironnement != null)
      {
        _currentUIEnvironnement.OpenListOfSponsors(sponsors);
      }
    }

    public void CreateAlert(string title, UIButton closebutton)
    {
    }

    public void CreateAlert(string title, List<UIButton> buttons)
    {
    }

    public void SetInfosText(string txt)
    {
      // Cached before broadcasting, so any listener registered afterwards is given this same text.
      lastInfoTxt = txt;

      //Send info to the interface listener
      if (_infosListener != null)
      {
        foreach (InfosListener i in _infosListener)
        {
          // A listener that throws is skipped but stays registered, so the remaining listeners
          // still receive the text.
          try
          {
            i.InfoUpdate(lastInfoTxt);
          }
          catch (Exception)
          {

          }
        }
      }

      // Written to the console every time, even when there are no listeners.
      Console.WriteLine(lastInfoTxt);
    }
  }
}
