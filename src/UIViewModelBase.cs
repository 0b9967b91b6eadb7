/*
 * Base for screen view models, kept as one enabled instance per concrete type in a static registry
 * keyed by type name. OnEnable stamps EnableTime, registers the instance and makes it Current.
 * Enabling a second instance of the same type switches it off and throws. OnDisable unregisters
 * only the registered instance and clears Current, after which the Current getter picks the
 * registered view model with the latest EnableTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pomelo.DotNetClient;
using UnityEngine;

public abstract class UIViewModelBase : MonoBehaviour
{

    private static Dictionary<string, UIViewModelBase> _viewModels = new Dictionary<string, UIViewModelBase>();
    private static UIViewModelBase _current = null;

    public UIViewModelBase()
    {
    }

    /// <summary>
    /// A coroutine helper that waits delay seconds and then runs invoke; a null invoke only waits.
    /// </summary>
    public IEnumerator BeginDelayCall(float delay, Action invoke)
    {
        yield return new WaitForSeconds(delay);

        if (invoke != null)
        {
            invoke();
        }
    }

    public DateTime EnableTime
    {
        get; private set;
    }

    protected virtual void OnEnable()
    {

        EnableTime = DateTime.Now;
        string name = GetType().Name;
        if (_viewModels.ContainsKey(name))
        {
            // The duplicate is switched off before the exception, so the first instance stays the
            // registered one.
            enabled = false;
            throw new Exception("类型[" + name + "]已拥有实例，GameCoreBase子类基于单例模型，不得创建多个实例！");
        }
        else
        {
            _viewModels.Add(name, this);
            UIViewModelBase.Current = this;

            // Only a successfully registered instance sends the time sync; the base hook does
            // nothing.
            SendSyncTimePacket();
        }
    }

    protected virtual void SendSyncTimePacket()
    {

    }



    protected virtual void OnDisable()
    {
        string name = GetType().Name;
        // Only the registered instance unregisters, so a refused second instance leaves the first.
        if (GetViewModel(name) == this)
        {
            _viewModels.Remove(name);
            UIViewModelBase.Current = null;
        }
    }

    protected virtual void Update()
    {
    }

	public virtual bool OnBackKeyPressed()
	{
		return false;
	}

    public static UIViewModelBase GetViewModel(string name)
    {
        UIViewModelBase viewModel = null;
        // An unknown name returns null.
        if (_viewModels.TryGetValue(name, out viewModel))
        {
            return viewModel;
        }
        return null;
    }

    public static UIViewModelBase Current
    {
        get
        {
            // Recomputed only after Current was cleared. Example: A enabled at t1 and B at t2 >
            // t1; after B is disabled, Current becomes A.
            if (_current == null && _viewModels.Count>0)
            {
                UIViewModelBase view = null;
                // Starting from MinValue lets any registered view model win. On equal times, the
                // first one found is kept.
                DateTime time = DateTime.MinValue;
                foreach (var viewModelBase in _viewModels.Values)
                {
                    if (viewModelBase.EnableTime > time)
                    {
                        time = viewModelBase.EnableTime;
                        view = viewModelBase;
                    }
                }

                _current = view;
            }
            return _current;
        }
        private set
        {
            _current = value;
        }
    }

}
