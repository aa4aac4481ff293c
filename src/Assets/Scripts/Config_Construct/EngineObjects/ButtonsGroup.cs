/*
 * Groups buttons by ButtonGroupType in one static dictionary and creates a group the first time a
 * button of that type is built. Locking works on two levels. A group's bLocked flag is checked by
 * the click scan in ButtonObj beside each button's own flag, while LockAllGroups and
 * UnlockAllGroups apply the flag to every group and also switch
 * UIViewRecognizerHelper.enableRecognizer. The clear and delete methods edit group lists only, and
 * entries in ButtonObj's registries stay.
 */
using UnityEngine;
using System.Collections.Generic;

namespace EngineObjects
{
    // ------------------------
    // class ButtonsGroup
    // ------------------------
    public class ButtonsGroup
    {
        // Список кнопок 
        public List<ButtonObjParams> ButtonsInGroup;

        // если все кнопки в наборе заблокированы
        public bool bLocked;

        /// <summary>
        /// DisableAll clears this and ClearGroup sets it back; each button copies it once, when it
        /// is built.
        /// </summary>
        public bool bEnabled = true;

        // тип набора кнопок
        public ButtonGroupType GroupType;

        // если все кнопки и все группы кнопок заблокированы
		public static bool bAllLocked;

        // список наборов кнопок
        public static Dictionary<ButtonGroupType, ButtonsGroup> GroupsList = null;

        /// <summary>
        /// ButtonsInGroup starts null here; CreateButtonsGroup assigns the list.
        /// </summary>
        public ButtonsGroup(ButtonGroupType _GroupType)
        {
            GroupType = _GroupType;
        }

        // Создать группу кнопок
        public static ButtonsGroup CreateButtonsGroup(ButtonGroupType _GroupType, ButtonObjParams Button)
        {
            ButtonsGroup ResultButtonsGroup = null;

            if (GroupsList == null)
            {
                GroupsList = new Dictionary<ButtonGroupType, ButtonsGroup>();
            }

            if (!GroupsList.ContainsKey(_GroupType))
            {
                ResultButtonsGroup = new ButtonsGroup(_GroupType);
                ResultButtonsGroup.ButtonsInGroup = new List<ButtonObjParams>();
                GroupsList.Add(_GroupType, ResultButtonsGroup);

                // Listeners hear of a group type only when its first button creates the group.
                Messenger.Broadcast("GroupTypeCreated", _GroupType);
            }
            else
            {
                ResultButtonsGroup = GroupsList[_GroupType];
            }

            ResultButtonsGroup.ButtonsInGroup.Add(Button);
            // IndexOf right after Add gives the new position, e.g. 2 for the third button; indices
            // are not renumbered when buttons are removed later.
            Button.IndexInButtonGroup = ResultButtonsGroup.ButtonsInGroup.IndexOf(Button);

            return ResultButtonsGroup;
        }

        /// <summary>
        /// Marks the group and each of its buttons disabled and broadcasts "BtnDisabled" only for
        /// buttons that were still enabled. It leaves bLocked alone, and bLocked is what the click
        /// scan checks. The group must exist.
        /// </summary>
        public static void DisableAll(ButtonGroupType _GroupType)
        {
            ButtonsGroup BtnGroup = GroupsList[_GroupType];

            BtnGroup.bEnabled = false;

            foreach (ButtonObjParams btnObj in BtnGroup.ButtonsInGroup)
            {
                if (btnObj.bEnabled)
                {
                    btnObj.bEnabled = false;
                    Messenger.Broadcast("BtnDisabled", btnObj);
                }
            }
        }


        // Заблокировать все кнопки в наборе
        public static void LockAll(ButtonGroupType _GroupType)
        {
            if (GroupsList == null)
            {
                return;
            }

            if (!GroupsList.ContainsKey(_GroupType))
            {
                return;
            }

            ButtonsGroup ButtonGrp = GroupsList[_GroupType];
            // Only the group flag changes, so each button's own bLocked survives and UnlockAll
            // restores the button's earlier state.
            ButtonGrp.bLocked = true;
        }

        // Разблокировать все кнопки в наборе
        public static void UnlockAll(ButtonGroupType _GroupType)
        {
            // Expects GroupsList to have been created already.
            if (!GroupsList.ContainsKey(_GroupType))
            {
                return;
            }

            ButtonsGroup ButtonGrp = GroupsList[_GroupType];
            ButtonGrp.bLocked = false;
        }

        // Заблокировать все наборы кнопок
        public static void LockAllGroups()
        {
            // bAllLocked is set even when no group exists yet, but the recognizer switch below is
            // reached only when GroupsList exists.
            bAllLocked = true;

            if (GroupsList == null)
            {
                return;
            }

            foreach (KeyValuePair<ButtonGroupType, ButtonsGroup> Pair in GroupsList)
            {
                LockAll(Pair.Key);
            }

            UIViewRecognizerHelper.enableRecognizer = false;
        }

        // Разблокировать все наборы кнопок
        public static void UnlockAllGroups()
        {
			bAllLocked = false;

            if (GroupsList == null)
            {
                return;
            }

            foreach (KeyValuePair<ButtonGroupType, ButtonsGroup> Pair in GroupsList)
            {
                UnlockAll(Pair.Key);
            }

            UIViewRecognizerHelper.enableRecognizer = true;
        }

        // очистить набор
        public static void ClearGroup(ButtonGroupType _GroupType)
        {
            // Empties the list and resets both flags but keeps the group registered; the buttons
            // stay in ButtonObj's ButtonsList.
            ButtonsGroup BtnGrp = GroupsList[_GroupType];
            BtnGrp.ButtonsInGroup.Clear();
            BtnGrp.bLocked = false; 
            BtnGrp.bEnabled = true;
        }

        // очистить все наборы кнопок кроме интерфейсных
        public static void ClearAllGroupsExceptInterface()
        {
            // Interface groups keep their buttons and flags, which matches ButtonObj.ClearLists
            // keeping Interface buttons.
            foreach (KeyValuePair<ButtonGroupType, ButtonsGroup> Pair in GroupsList)
            {
                ButtonsGroup BtnGrp = Pair.Value;
                
                if (BtnGrp.GroupType == ButtonGroupType.Interface)
                {
                    continue;
                }
                
                BtnGrp.ButtonsInGroup.Clear();
                BtnGrp.bLocked = false;
                BtnGrp.bEnabled = true;
            }
        }

        // Удалить кнопку из набора кнопок
        public static void DeleteButton(ButtonObjParams btnObj)
        {
            if (btnObj == null)
            {
                return;
            }

            // Only the group's list changes; the button stays registered in ButtonObj.
            ButtonsGroup BtnGrp = GroupsList[btnObj.ButtonGroupType];
            BtnGrp.ButtonsInGroup.Remove(btnObj);

            btnObj = null;
        }

        // Удаляем набор кнопок
        public static void DeleteGroup(ButtonGroupType _GroupType)
        {
            ClearGroup(_GroupType);
            
            ButtonsGroup BtnGrp = GroupsList[_GroupType];
            GroupsList.Remove(_GroupType);
            
            BtnGrp = null;
        }

        // Удаляем все наборы кнопок
        public static void DeleteAllGroups()
        {
            // Keys are copied first because DeleteGroup removes entries, and changing a Dictionary
            // while enumerating its keys throws.
            foreach (ButtonGroupType GrpType in new List<ButtonGroupType>(GroupsList.Keys))
            {
                DeleteGroup(GrpType);
            }
        }
    }
}
