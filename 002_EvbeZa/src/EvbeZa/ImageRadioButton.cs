/*
 * A toggle button that acts as a radio button: once it becomes checked, the other buttons of its
 * group are set to unchecked. A named group is found through the static registry, which
 * OnGroupNameChanged updates and the finalizer prunes. A button with an empty GroupName is grouped
 * with the unnamed ImageRadioButton siblings under its logical parent. OnToggle is replaced so
 * that a click on a checked button keeps it checked unless IsUncheckableByUser is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using ZZHelper;

namespace EvbeZa
{
    public class ImageRadioButton : ImageToggleButton
    {
        /// <summary>
        /// Static registry of buttons keyed by GroupName. A button sits under at most one key,
        /// because OnGroupNameChanged removes it from the old key before adding the new one. Empty
        /// names are never added. The buttons are held weakly, so a button removed from the UI can
        /// be collected and its finalizer drops its entry.
        /// </summary>
        public static Dictionary<string, List<WeakReference<ImageRadioButton>>> RadioButtonGroupDic = new Dictionary<string, List<WeakReference<ImageRadioButton>>>();

        /// <summary>
        /// The default is "", and OnGroupNameChanged keeps RadioButtonGroupDic in step with every
        /// change of this value.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register(
                "GroupName",
                typeof(string),
                typeof(ImageRadioButton),
                new PropertyMetadata("", OnGroupNameChanged));

        /// <summary>
        /// When false, which is the default, a user click on a checked button leaves it checked.
        /// When true, the click clears it to false, or to null if IsThreeState is set.
        /// </summary>
        public static readonly DependencyProperty IsUncheckableByUserProperty =
            DependencyProperty.Register(
                "IsUncheckableByUser",
                typeof(bool),
                typeof(ImageRadioButton),
                new PropertyMetadata(false));

        [Localizability(LocalizationCategory.NeverLocalize)]
        [DefaultValue("")]
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        public bool IsUncheckableByUser
        {
            get { return (bool)GetValue(IsUncheckableByUserProperty); }
            set { SetValue(IsUncheckableByUserProperty, value); }
        }

        static ImageRadioButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ImageRadioButton), new FrameworkPropertyMetadata(typeof(ImageRadioButton)));
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, but finalize reads GroupName, a dependency
        /// property, so it must run on the dispatcher thread. Invoke carries it there, and the
        /// empty catch keeps any exception from leaving the finalizer.
        /// </summary>
        ~ImageRadioButton()
        {
            try
            {
                if (this.Dispatcher.CheckAccess())
                {
                    finalize();
                }
                else
                {
                    this.Dispatcher.Invoke(() =>
                    {
                        finalize();
                    });
                }
            }
            catch
            {

            }
        }
        private void finalize()
        {
            if (!string.IsNullOrEmpty(GroupName) && RadioButtonGroupDic.ContainsKey(GroupName))
            {
                // The short weak reference to this button is already cleared when its finalizer
                // runs, so the dead-target test removes its entry along with any other collected
                // buttons.
                RadioButtonGroupDic[GroupName].RemoveAll(w => !w.TryGetTarget(out var b) || b == this);
                // A group left empty is dropped so the registry does not keep keys that have no
                // buttons.
                if (RadioButtonGroupDic[GroupName].Count == 0)
                {
                    RadioButtonGroupDic.Remove(GroupName);
                }
            }
        }

        /// <summary>
        /// 分組名變化時
        /// </summary>
        /// <param name="d"></param>
        /// <param name="e"></param>
        private static void OnGroupNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            string newValue = (string)e.NewValue;
            string oldValue = (string)e.OldValue;

            if (e.NewValue == e.OldValue) return;

            var radioButton = (ImageRadioButton)d;

            // Taking the button out of its old group first keeps each button under one key. On the
            // first set, oldValue is the default "", which is never a key.
            if (RadioButtonGroupDic.ContainsKey(oldValue)) // 若已有舊的分組
            {
                RadioButtonGroupDic[oldValue].RemoveAll(w => w.TryGetTarget(out var b) && b == radioButton); // 將其移除
            }

            // A button with an empty name stays out of the registry, and OnChecked then groups it
            // by its parent instead.
            if (newValue == "") return; // 新的分組為空時，什麼也不做

            //---------------------
            //若新的分組還沒有登錄的話
            if (!RadioButtonGroupDic.ContainsKey(newValue))
            {
                RadioButtonGroupDic.Add(newValue, new List<WeakReference<ImageRadioButton>>());
            }

            // A weak reference, so the registry alone does not keep a button alive.
            RadioButtonGroupDic[newValue].Add(new WeakReference<ImageRadioButton>(radioButton));
            //若當前按鈕已勾選，且新分組中已有其他勾選的按鈕，則取消當前按鈕的勾選
            if (radioButton.IsChecked == true)
            {
                // A button that joins a group while checked is unchecked if another live member is
                // already checked. For example, A is checked in "g" and B is checked; setting
                // B.GroupName to "g" sets B to false, and A stays checked.
                foreach (var w in RadioButtonGroupDic[newValue])
                {
                    if (!w.TryGetTarget(out var rb) || rb == d) continue;
                    if (rb.IsChecked == true)
                    {
                        radioButton.IsChecked = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Next state, traced case by case: false goes to true, and null goes to false. True stays
        /// true unless IsUncheckableByUser is set and a user clicked; it then goes to false, or to
        /// null under IsThreeState. The base OnToggle is not called, so StateChangeableByUser is
        /// not consulted here.
        /// </summary>
        protected internal override void OnToggle(bool byUser)
        {
            bool? isChecked = null;

            if (IsChecked.HasValue)
            {
                if (IsChecked.Value) // true
                {
                    if (IsUncheckableByUser && byUser) // 按下後返回 null 或 false 的條件必須同時滿足這兩者
                    {
                        isChecked = IsThreeState ? null : (bool?)false; // 三態時返回 null，否則返回 false
                    }
                    else // true
                    {
                        isChecked = true;
                    }
                }
                else // false
                {
                    isChecked = true;
                }
            }
            else
            {
                isChecked = false;
            }
            // Setting true on a button that is already true does not fire the IsChecked change
            // callback, so no events follow such a click.
            this.IsChecked = isChecked;
        }

        /// <summary>
        /// Called from OnIsCheckedChanged when IsChecked becomes true. Each button cleared here
        /// raises its own Unchecked before this button's Checked is raised.
        /// </summary>
        protected override void OnChecked(RoutedEventArgs e)
        {
            if (!string.IsNullOrEmpty(GroupName)) // 如果指定分組名
            {
                // Buttons that have been collected are skipped, and so is this button.
                foreach (var w in RadioButtonGroupDic[GroupName]) // 取消同分組已登錄的按鈕
                {
                    if (!w.TryGetTarget(out var rb) || rb == this) continue;
                    rb.IsChecked = false;
                }
            }
            else // 若沒有指定分組名
            {
                // 找到具有相同父容器的 RadioButton，將其取消
                foreach (ImageRadioButton rb in Parent.GetLogicalChildrenOfType<ImageRadioButton>())
                {
                    if (rb == this) continue;
                    // Siblings that have a GroupName belong to their named group and are left
                    // alone.
                    if (string.IsNullOrEmpty(rb.GroupName))
                    {
                        rb.IsChecked = false;
                    }
                }
            }
            // The base raises Checked after the rest of the group has been cleared, so handlers
            // see the final state of the group.
            base.OnChecked(e);
        }
    }
}
