/*
 * Base power-up component that holds its identity, its stock and its tuning, and drives the
 * select, use, finish and cancel steps. The enum type is parsed once from the id. It then keys
 * both the tuning lookups (cost, purchase amount, unlock level, free amount, each with a fallback)
 * and the saved stock entry. Select instantiates the view prefab under this object and raises
 * OnSelected. Use marks the power-up running, raises OnUsing and calls Execute, which hands the
 * finish callback to the view. Finish clears the running flag. Deselect raises its event and then
 * destroys the whole object, so a deselected power-up is not reused.
 */
using DG.Tweening;

using Pelmelio.Core.BoardComponent;
using Pelmelio.Core.BoardElement;
using Pelmelio.Core.Input;
using Pelmelio.Core.Utils;

using System;

using UnityEngine;

using Resources = UnityEngine.Resources;

namespace Pelmelio.Core.PowerUps
{
    public class AbstractPowerUp : MonoBehaviour
    {
        #region Events

        public event Action<AbstractPowerUp> OnSelected;
        public event Action<AbstractPowerUp> OnDeselected;
        public event Action<AbstractPowerUp> OnUsing;
        public event Action<AbstractPowerUp> OnCancel;
        public event Action<AbstractPowerUp> OnFinish;

        #endregion

        #region Inspector members

        [HideInInspector]
        public bool Selected = false;
        [HideInInspector]
        public bool IsRunning = false;

        /// <summary>
        /// Must match a PowerupType name, compared without regard to case; it decides which tuning
        /// keys and which saved stock entry this power-up uses.
        /// </summary>
        public string id;

        /// <summary>
        /// Asset path of the view prefab that Init instantiates as a child.
        /// </summary>
        [AssetPath.Attribute(typeof(GameObject))]
        public string View;

        public bool canSelectMultipleBoardPieces = false;

        #endregion

        #region Protected members

        protected PowerUpView powerUpView;

        protected GameObject viewGO;

        #endregion

        #region AbstractPowerUp impolementation

        public PowerupSubType subType;
        public Sprite icon;
        public int unlockLevel = 5;
        public int freeAmount = 1;

        /// <summary>
        /// Cache for type; null until it is first read.
        /// </summary>
        private PowerupType? _type = null;
        public PowerupType type
        {
            get
            {
                // Parsing ignores case, so an id of "hammer" gives PowerupType.Hammer. An unknown
                // id logs an error and falls back to Hammer, and that fallback is cached, so the
                // error appears once per instance.
                if (_type == null)
                {
                    _type = PowerUpIdToType(id);
                    if (_type == null)
                    {
                        Debug.LogError("Type " + id + " not found in PowerupType");
                        _type = PowerupType.Hammer;
                    }
                }
                return _type.Value;
            }
        }
        public int PurchaseCost
        {
            get
            {
                // The key is the enum name plus a suffix, such as HammerPurchaseCost; 1900 is
                // passed as the fallback value.
                return TweaksSystem.Instance.TryGetIntValue(string.Format("{0}PurchaseCost", type), 1900);
            }
        }

        public int PurchaseAmount
        {
            get
            {
                return TweaksSystem.Instance.TryGetIntValue(string.Format("{0}PurchaseAmount", type), 3);
            }
        }

        /// <summary>
        /// Looking up a type with no saved entry adds a new empty entry to the savegame dictionary,
        /// so even reading Amount can change the savegame.
        /// </summary>
        private Savegame.PowerUpInfo GetPowerUpInfo(PowerupType type)
        {
            Savegame.PowerUpInfo _powerUpInfo_;
            var _powerUpsDic_ = ToscanaBlackboard.Instance.savegame.powerUps;
            if (_powerUpsDic_.ContainsKey(type))
            {
                _powerUpInfo_ = _powerUpsDic_[type];
            }
            else
            {
                _powerUpInfo_ = new Savegame.PowerUpInfo();
                _powerUpsDic_.Add(type, _powerUpInfo_);
            }
            return _powerUpInfo_;
        }

        public int Amount
        {
            get
            {
                return GetPowerUpInfo(type).amount;
            }
            set
            {
                GetPowerUpInfo(type).amount = value;
            }
        }

        public bool IsUnlocked
        {
            get
            {
                // The value compared is the next level of normal progression; with UnlockLevel 5,
                // the power-up opens once that level is 5 or more.
                int lastPlayedLevel = ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression);
                return lastPlayedLevel >= UnlockLevel;
            }
        }

        public bool JustUnlocked
        {
            get
            {
                int lastPlayedLevel = ToscanaBlackboard.Instance.savegame.GetNextLevel(Savegame.GameContext.NormalProgression);
                // True only at the exact unlock level and only while the current context is normal
                // progression.
                return lastPlayedLevel == UnlockLevel && ToscanaBlackboard.Instance.savegame.CurrentGameContext == Savegame.GameContext.NormalProgression;
            }
        }
        public int UnlockLevel
        {
            get
            {
                // The inspector field unlockLevel is the fallback when no tuning value is found.
                return TweaksSystem.Instance.TryGetIntValue(string.Format("{0}UnlockLevel", type), unlockLevel);
            }
        }

        public int FreeAmount
        {
            get
            {
                return TweaksSystem.Instance.TryGetIntValue(string.Format("{0}FreeAmount", type), freeAmount);
            }
        }

        public virtual void Clean()
        {
            Destroy(gameObject);
        }

        public virtual void Init()
        {
            // The view is optional: with no prefab, or no PowerUpView on it, the events still fire
            // and Execute does nothing more.
            if (View != null)
            {
                GameObject viewToInstance = AssetPath.Load<GameObject>(View);
                if (viewToInstance != null)
                {
                    viewGO = Instantiate(viewToInstance);
                    // Parenting the view means Clean destroys it together with the power-up.
                    viewGO.transform.parent = transform;
                    powerUpView = viewGO.GetComponent<PowerUpView>();
                    if (powerUpView != null)
                    {
                        powerUpView.Init(this);
                    }
                }
            }
        }

        public virtual void Select()
        {
            // Init runs on every Select, so each selection creates its own view.
            Init();
            if (OnSelected != null)
            {
                OnSelected(this);
            }
            if (powerUpView != null)
            {
                powerUpView.Select();
            }
        }

        public virtual void Deselect()
        {
            if (OnDeselected != null)
            {
                OnDeselected(this);
            }
            if (powerUpView != null)
            {
                powerUpView.Deselect();
            }
            // The power-up is destroyed with its child view once it is deselected.
            Clean();
        }

        public virtual void Use(Action finishCallback = null)
        {
            // IsRunning stays true until Finish is called.
            IsRunning = true;

            if (OnUsing != null)
            {
                OnUsing(this);
            }

            Execute(finishCallback);
        }

        public virtual void Execute(Action finishCallback = null)
        {
            // With no view, finishCallback is not invoked here. Subclasses that override Execute
            // do their own work and then call this.
            if (powerUpView != null)
            {
                powerUpView.Use(finishCallback);
            }
        }

        public virtual void Cancel()
        {
            if (OnCancel != null)
            {
                OnCancel(this);
            }
        }

        public virtual void Finish()
        {
            IsRunning = false;
            if (OnFinish != null)
            {
                OnFinish(this);
            }
            if (powerUpView != null)
            {
                powerUpView.Finish();
            }
        }

        public static PowerupType? PowerUpIdToType(string _id)
        {
            PowerupType? retType = null;
            try
            {
                // Enum.Parse throws on an unknown or null id; the catch turns that into a null
                // result.
                retType = (PowerupType)Enum.Parse(typeof(PowerupType), _id, true);
            }
            catch
            {
                Debug.LogError(string.Format("Unable to find matching power up with id {0}", _id));
            }
            return retType;
        }
        #endregion
    }
}
