/*
 * Provides a bindable row for one supported language. The constructor resolves the localized
 * display name and loads an icon sprite from Resources by the config's icon id. Pressing the row
 * passes that same config to whatever OnClick callback the owner assigned. Each property setter
 * raises PropertyChanged only when the value actually changes, so bound views refresh on real
 * edits alone.
 */
namespace GalraLio.MyGym.View.UI.Windows.General
{
    using System;
    using System.ComponentModel;
    using GalraLio.MyGym.Data;
    using static GalraLio.MyGym.Data.Loc;
    using UnityEngine;
    using UnityWeld.Binding;
    
    [Binding]
    public class LanguageItem : INotifyPropertyChanged
    {
        private Sprite icon;
        private string name;
        private Action<LocalizationLanguageItem> onClick;
        private LocalizationLanguageItem config;

        [Binding]
        public Sprite Icon
        {
            get => icon;
            set
            {
                if (Equals(icon, value))
                    return;
                icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }
        
        [Binding]
        public string Name
        {
            get => name;
            set
            {
                // Ordinal comparison means any difference in characters counts as a change, with
                // no culture-specific equivalence.
                if (String.Equals(name, value, StringComparison.Ordinal))
                    return;
                name = value;
                OnPropertyChanged(nameof(Name));
            } 
        }

        public Action<LocalizationLanguageItem> OnClick
        {
            get => onClick;
            set
            {
                if (Equals(onClick, value))
                    return;
                onClick = value;
                OnPropertyChanged(nameof(OnClick));
            } 
        }

        public LanguageItem(LocalizationLanguageItem config)
        {
            this.config = config;
            
            Name = Loc.instance.GetLocalisationLanguageName(config);
            // The path is "UI/LanguageIcons/" plus iconId. If no sprite is found, Resources.Load
            // returns null and Icon stays null, because the setter's equality check returns early.
            Icon = Resources.Load<Sprite>("UI/LanguageIcons/" + config.iconId);
        }

        [Binding]
        public void OnPress()
        {
            // Nothing happens when no callback is assigned.
            OnClick?.Invoke(config);
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first stops a handler removed between the null check and the
            // call from causing a null invocation.
            var tmpPropertyChanged = PropertyChanged;
            if (tmpPropertyChanged != null) tmpPropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
