/*
 * Keeps an ordered list of target models together with a dictionary that maps each model's
 * DictionaryName to its position in the list, so name lookups skip a scan. The Core overrides and
 * ReadXml keep that dictionary aligned with list positions: an add records one new entry, and a
 * removal rebuilds the whole map because later positions shift. Most other methods are queries
 * that walk the list in order and copy matching models into a collection the caller passes in.
 * They select by target type, runtime class, Active or Selected flags, or by the parent maestro
 * name held in ParentGMASName; some clear the output first and others append to it. A few helpers
 * work out device IDs within a maestro from the IDs already stored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Linq;
using SyreLio.Target.Model.TargetDevices;

using SyreLio.Communication.Base;
using SyreLio.Core.Base.Collections;

namespace SyreLio.Target.Model
{
    /// <summary>
    /// Хранит список целей
    /// </summary>
    public class TargetModelsCollection : ListWithEvents<TargetModel>, ITargetModelsCollection
    {
        #region ListWith methods overrides
        /// <summary>
        /// Empties the list through the base class and then drops every name entry, so no stale
        /// index remains that could point past the end of the empty list.
        /// </summary>
        protected override void ClearCore()
        {
            base.ClearCore();

            _targetNames.Clear();
        }

        /// <summary>
        /// Adds a model only if its DictionaryName is not yet a key. A second model with the same
        /// name is dropped without an exception, and the collection stays unchanged.
        /// </summary>
        protected override void AddCore(TargetModel item)
        {
            if (!_targetNames.ContainsKey(item.DictionaryName))
            {
                base.AddCore(item);

                // The position is read back with IndexOf after the base add, so the map stores
                // whatever index the list reports for the new item.
                var index = IndexOf(item);
                _targetNames.Add(item.DictionaryName, index);
            }
        }

        /// <summary>
        /// Removing one item shifts every later item down by one position, so on success the whole
        /// name map is rebuilt rather than patched. When nothing was removed, the map is left as it
        /// was.
        /// </summary>
        protected override bool RemoveCore(TargetModel item)
        {
            bool res = base.RemoveCore(item);

            if (res)
                RebuildNames();

            return res;
        }

        /// <summary>
        /// The model is fetched before removal so its name is still known afterwards. A null slot
        /// is left in place and nothing is removed.
        /// </summary>
        protected override void RemoveAtCore(int index)
        {
            var model = this[index];

            if (model != null)
            {
                base.RemoveAtCore(index);

                // The rebuild runs only when the removed model had a map entry, because that is
                // the case in which the stored indices of later items are now off by one.
                if (_targetNames.ContainsKey(model.DictionaryName))
                    RebuildNames();
            }
        }

        /// <summary>
        /// Number of items the last ReadXml could not read (unknown type or bad content).
        /// </summary>
        public int ReadXmlErrorsNumber { get; private set; }

        /// <summary>
        /// Loads the whole collection from XML, replacing any current content and resetting the
        /// error count before the first item is read.
        /// </summary>
        public override void ReadXml(XmlReader reader)
        {
            Clear();
            ReadXmlErrorsNumber = 0;

            // As the base read, but each item that fails to read is counted.
            bool isEmpty = reader.IsEmptyElement;
            // IsEmptyElement is captured before this Read, because Read moves the reader past the
            // start tag and the flag would then describe a different node.
            reader.Read();
            if (!isEmpty)
            {
                reader.MoveToContent();
                // Each child element is read as one TargetModel until the closing tag of the
                // collection. MoveToContent skips whitespace and comments between items.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    var item = XmlSerializerHelper.ReadItem(s_Item, reader, typeof(TargetModel)) as TargetModel;
                    // Items that come back null are counted instead of stopping the load. Good
                    // items go through base.AddCore, which skips both the duplicate-name check and
                    // the map update; the map is filled only after the loop.
                    if (item != null)
                        base.AddCore(item);
                    else
                        ReadXmlErrorsNumber++;
                    reader.MoveToContent();
                }
                reader.ReadEndElement();
            }

            // The name map is built in list order once all items are in. If two loaded items share
            // a DictionaryName, Dictionary.Add throws an ArgumentException here, after both items
            // are already in the list.
            int index = 0;
            foreach (var target in this)
            {
                _targetNames.Add(target.DictionaryName, index++);
            }
        }
        #endregion ListWith methods overrides


        /// <summary>
        /// Возвращает модель цели через хэш-таблицу
        /// </summary>
        /// <param name="name"></param>
        public TargetModel this[string name]
        {
              get
              {
                  // The lookup is exact and case-sensitive. An unknown name throws
                  // KeyNotFoundException from the dictionary, whereas GetTarget(string) returns
                  // null for the same case.
                  int index = _targetNames[name];
                  return this[index];
              }
        }

        /// <summary>
        /// Проверяет, существует ли цель в коллекции
        /// </summary>
        /// <param name="name">Имя цели</param>
        /// <param name="keySensitive">Зависимость от регистра</param>
        public bool Contains(string name, bool keySensitive)
        {
            // A case-insensitive check cannot use the hash lookup, so it walks every key with an
            // ordinal, culture-free comparison. For example, "AXIS1" matches a stored key "axis1"
            // on this path but not on the hash path.
            if (!keySensitive)
                return _targetNames.Any(pair => string.Compare(pair.Key, name, StringComparison.OrdinalIgnoreCase) == 0);

            return _targetNames.ContainsKey(name);
        }

        /// <summary>
        /// Check if target exists in collection
        /// </summary>
        /// <param name="target">TargetModel instance</param>
        /// <param name="keySensitive">key sensitve comparing flag</param>
        /// <returns>return flag indicating whether target exists in collection</returns>
        public bool Contains(TargetModel target, bool keySensitive)
        {
            // Checks the model's current DictionaryName, the same key that AddCore stored when the
            // model was added.
            return Contains(target.DictionaryName, keySensitive);
        }

        /// <summary>
        /// check if target exists in maestro collection with new Name
        /// </summary>
        /// <param name="target">TargetModel instance</param>
        /// <param name="newName">new name of target</param>
        /// <param name="keySensitive">key sensitve comparing flag</param>
        /// <returns>return flag indicating whether target exists in collection</returns>
        public bool Contains(TargetModel target, string newName, bool keySensitive)
        {
            // Builds the key the model would have after a rename, from its DictionaryPrefix
            // followed by newName, and tests that key without changing the model.
            return Contains(target.DictionaryPrefix + newName, keySensitive);
        }

        /// <summary>
        /// check if name is used by the maestro of the target or by its children
        /// </summary>
        /// <param name="target">TargetModel instance</param>
        /// <param name="name">name to check</param>
        /// <returns>return flag indicating whether name exists under maestro</returns>
        public bool ContainsUnderMaestro(TargetModel target, string name)
        {
            // A maestro model is its own scope; any other model is scoped by its parent's name. An
            // empty scope name means top-level models.
            string maestroName;

            if (target is MaestroTargetModel)
                maestroName = target.Name;
            else
                maestroName = target.ParentGMASName;

            // The maestro's own name counts as taken, so no child can reuse it.
            if (maestroName == name) return true;

            // Scope members are the maestro's children, or all maestros and single-axis models
            // when the scope name is empty. Example: for a child of "M1", the name "Axis1" is
            // taken if any model whose ParentGMASName is "M1" is named "Axis1".
            return this.Where(model => (model.ParentGMASName == maestroName) ||
                                       (maestroName == string.Empty && ((model is MaestroTargetModel) || (model is SingleAxisTargetModel))))
                                       .Any(model => model.Name == name);
        }

        /// <summary>
        /// Reports whether newId is already in use under maestroName. Only the target's type is
        /// read from target. Groups and devices use separate ID spaces: a network drive's ID blocks
        /// only non-group targets, a group's ID blocks only another group, and models of any other
        /// type are ignored.
        /// </summary>
        public bool ContainsIdInMaestro(TargetModel target, string name, string maestroName, int newId)
        {
            foreach (var model in this)
            {
                if (!model.ParentGMASName.Equals(maestroName)) continue;

                // Example: a DriveNGGMASNetwork child with ID 5 makes newId 5 taken for a device,
                // but not for a new Group.
                switch (model.TargetType)
                {
                    case TargetType.DriveSimpleIQGMASNetwork:
                    case TargetType.DriveNGGMASNetwork:
                    case TargetType.DriveIOGMASNetwork:
                        if (target.TargetType != TargetType.Group
                            && model.ID == newId)
                            return true;
                        break;
                    case TargetType.Group:
                        if (target.TargetType == model.TargetType
                            && model.ID == newId)
                            return true;
                        break;
                }
            }

            return false;
        }

        /// <summary>
        /// Возвращает указанную цель
        /// </summary>
        /// <param name="index"></param>
        public TargetModel GetTarget(int index)
        {
            // Out-of-range indexes, including negative ones, return null instead of throwing.
            if (index > -1 && index < (Count))
                return this[index];

            return null;
        }

        public TargetModel GetTarget(string name, TargetType targetType, string parentMaestroName)
        {
            // The key is composed the same way the model's DictionaryName is keyed, from a type-
            // and parent-dependent prefix followed by the short name. The lookup is
            // case-sensitive.
            var dictionaryName = TargetModel.GetDictinaryPrefix(targetType, parentMaestroName) + name;
            if (Contains(dictionaryName, true))
                return this[_targetNames[dictionaryName]];

            return null;
        }

        public TargetModel GetTarget(string fullName)
        {
            // fullName must be the complete dictionary key, prefix included. Returns null rather
            // than throwing when the key is absent.
            if (Contains(fullName, true))
                return this[_targetNames[fullName]];

            return null;
        }

        #region Getting selected model collections methods

        /// <summary>
        /// The methods in this region all clear the output collection first and then copy in the
        /// models that pass the model's own classification predicate, in source order.
        /// </summary>
        public void GetMaestroEtherCATTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.IsEthercatMaestro()))
            {
                targets.Add(target);
            }
        }

        public void GetMaestroCANTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.IsCanMaestro()))
            {
                targets.Add(target);
            }
        }

        public void GetMaestroTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.IsMaestro()))
            {
                targets.Add(target);
            }
        }

        public void GetGmasTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.IsGMAS()))
            {
                targets.Add(target);
            }
        }

        public void GetPmasTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.IsPMAS()))
            {
                targets.Add(target);
            }
        }

        /// <summary>
        /// With clearList false the results are appended, so a caller can merge this result with
        /// another query such as GetSimpleIQTargets into one output collection.
        /// </summary>
        public void GetNGTargets(ref TargetModelsCollection targets, bool clearList = true)
        {
            if (clearList)
                targets.Clear();
            foreach (var target in this.Where(model => (model.TargetType == TargetType.DriveNG) || (model.TargetType == TargetType.DriveNGGMASHost)))
            {
                targets.Add(target);
            }
        }



        public void GetSimpleIQTargets(ref TargetModelsCollection targets, bool clearList = true)
        {
            if (clearList)
                targets.Clear();
            foreach (var target in this.Where(model => (model.TargetType == TargetType.DriveSimpleIQ) || (model.TargetType == TargetType.DriveSimpleIQGMASHost)))
            {
                targets.Add(target);
            }
        }

        /// <summary>
        /// Takes the union of the NG and SimpleIQ selections, each in both its plain and GMAS-host
        /// form.
        /// </summary>
        public void GetDirectAccessDrives(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(
                                     model => (model.TargetType == TargetType.DriveNG) ||
                                              (model.TargetType == TargetType.DriveNGGMASHost) ||
                                              (model.TargetType == TargetType.DriveSimpleIQ) ||
                                              (model.TargetType == TargetType.DriveSimpleIQGMASHost)))
            {
                targets.Add(target);
            }
        }

        /// <summary>
        /// Only the plain DriveNG type is taken here; DriveNGGMASHost models are excluded, unlike
        /// in GetNGTargets.
        /// </summary>
        public void GetNGLevel1Targets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => (model.TargetType == TargetType.DriveNG)))
            {
                targets.Add(target);
            }
        }

        public void GetSimpleIQLevel1Targets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => (model.TargetType == TargetType.DriveSimpleIQ)))
            {
                targets.Add(target);
            }
        }

        public void GetSimpleIQAndGoldTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => (model.TargetType == TargetType.DriveSimpleIQ) || (model.TargetType == TargetType.DriveNG)))
            {
                targets.Add(target);
            }
        }

        /// <summary>
        /// Uses a runtime type check instead of the TargetType value, so subclasses of
        /// SingleAxisTargetModel are included too.
        /// </summary>
        public void GetSingleAxisTargetTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                if (target is SingleAxisTargetModel)
                    targets.Add(target);
            }
        }

        public void GetMaestroAndSingleAxisTargetsConnected(ref TargetModelsCollection targets)
        {
            targets.Clear();
            // A model must be both of the right kind and report Connected to be copied.
            foreach (var model in this.Where(model => (model.IsMaestro() || model is SingleAxisTargetModel) && model.Connected))
            {
                targets.Add(model);
            }
        }

        public void GetSelectedTargets(ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                if (target.Selected)
                    targets.Add(target);
            }
        }

        #endregion Getting selected model collections methods


        /// <summary>
        /// Возвращает коллекцию целей переданного типа
        /// </summary>
        /// <param name="targetType"></param>
        /// <param name="targets"></param>
        public void GetTargetsByTargetType(TargetType targetType, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this.Where(model => model.TargetType == targetType))
            {
                targets.Add(target);
            }
        }

        /// <summary>
        /// Matches the exact class or any class derived from it. An interface type matches nothing,
        /// because GetType never returns an interface and IsSubclassOf does not consider
        /// interfaces.
        /// </summary>
        public void GetTargetsByType(Type type, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                var targetType = target.GetType();
                if(targetType.Equals(type) || targetType.IsSubclassOf(type))
                    targets.Add(target);
            }
        }

        public void GetActiveTargetsByType(Type type, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                var targetType = target.GetType();

                // Inactive models are skipped before the type test, so the result is the
                // intersection of Active with the type match.
                if (!target.Active) continue;

                if (targetType.Equals(type) || targetType.IsSubclassOf(type))
                    targets.Add(target);
            }
        }

        public void GetSelectedTargetsByType(Type type, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                var targetType = target.GetType();

                // Unselected models are skipped before the type test, so the result is the
                // intersection of Selected with the type match.
                if (!target.Selected) continue;

                if (targetType.Equals(type) || targetType.IsSubclassOf(type))
                    targets.Add(target);
            }
        }

        /// <summary>
        /// Get maestro can gateway devices list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        /// <param name="checkTargetDeviceTypeWhenOffline">flag that indicates to select devices from gateway list </param>
        public void GetMaestroGatewayCANTargets(string maestroName, ref TargetModelsCollection targets, bool checkTargetDeviceTypeWhenOffline = false)
        {
            // Scans the maestro's gateway host drives. Every host child gets its ID refreshed,
            // whether or not it ends up in the result.
            targets.Clear();
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;
                    
                switch (target.TargetType)
                {
                    case TargetType.DriveNGGMASHost:
                    case TargetType.DriveSimpleIQGMASHost:
                        break;
                    default:
                        continue;
                }

                // A host takes the ID of its network counterpart, which is looked up by its
                // stripped name; it gets 0 if no counterpart exists.
                target.ID = GetNetworkId(target.Name, maestroName, target.TargetType);
                             
                // A host with no communication info keeps its refreshed ID but is never selected.
                if (target.CommunicationInfo == null) continue;

                // CAN-style sender types always qualify. An offline host qualifies only when the
                // flag is set and its device type is one of the two CAN gateway types.
                if (target.CommunicationInfo.Type == SenderTypes.CAN ||
                    target.CommunicationInfo.Type == SenderTypes.GMASTCPCAN ||
                    target.CommunicationInfo.Type == SenderTypes.GMASTCPCAN_NG ||
                    (checkTargetDeviceTypeWhenOffline &&
                     target.CommunicationInfo.Type == SenderTypes.Offline &&
                     (target.DeviceType == DeviceTypeEnum.GMASTCPCAN ||
                      target.DeviceType == DeviceTypeEnum.GMASTCPCAN_NG)))
                {
                    targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Get maestro ethercat gateway devices list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroGatewayEthercatTargets(string maestroName, ref TargetModelsCollection targets)
        {
            // Only DriveNGGMASHost children are considered. Their IDs are refreshed from the
            // network counterpart before the sender type is checked.
            targets.Clear();
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;

                // The continue inside this switch skips to the next model in the foreach, not to
                // the next case.
                switch (target.TargetType)
                {
                    case TargetType.DriveNGGMASHost:
                        target.ID = GetNetworkId(target.Name, maestroName, target.TargetType);

                        if (target.CommunicationInfo == null) continue;

                        if (target.CommunicationInfo.Type == SenderTypes.GMASTCPEtherCAT)
                        {
                            targets.Add(target);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Get maestro network devices list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroNetworkAxes(string maestroName, ref TargetModelsCollection targets)
        {
            // Network axes are the NG and SimpleIQ network drives; IO network devices are left
            // out, unlike in GetMaestroNetworkTargets.
            targets.Clear();
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;

                if (target.TargetType == TargetType.DriveNGGMASNetwork ||
                    target.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                {
                    targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Get maestro NG network devices list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroNetworkNGTargets(string maestroName, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;

                switch (target.TargetType)
                {
                    case TargetType.DriveNGGMASNetwork:
                        targets.Add(target);
                        break;
                }
            }
        }

        /// <summary>
        /// Получить список Drive сетевых таргетов, принадлежащих мажастру
        /// </summary>
        /// <param name="maestroName"></param>
        /// <param name="targets"></param>
        public void GetMaestroNetworkTargets(string maestroName, ref TargetModelsCollection targets)
        {
            targets.Clear();
            foreach (var target in this)
            {
                if (target.ParentGMASName.Equals(maestroName))
                {
                    if (target.TargetType == TargetType.DriveIOGMASNetwork ||
                        target.TargetType == TargetType.DriveNGGMASNetwork ||
                        target.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                        targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Получить список Drive таргетов, принадлежащих мажастру
        /// </summary>
        /// <param name="target">порожденный GMASModel</param>
        /// <param name="targetModelsCollection">список Drive таргетов</param>
        /// <param name="addGroups">добавить (drive group) или нет в выходной список таргетов</param>
        public void GetMaestroDriveGroupList(TargetModel target,
            ref TargetModelsCollection targetModelsCollection, bool addGroups = true)
        {
            // Appends without clearing the output. It skips group references, host drives and IO
            // network devices, and adds group models only when addGroups is set.
            foreach (var item in this)
            {
                if (!item.ParentGMASName.Equals(target.Name)) continue;

                if (item.TargetType == TargetType.GroupReference ||
                    item.TargetType == TargetType.DriveSimpleIQGMASHost ||
                    item.TargetType == TargetType.DriveNGGMASHost ||
                    item.TargetType == TargetType.DriveIOGMASNetwork)
                    continue;

                // A group is recognised by its runtime class GMASGroupTargetModel, not by its
                // TargetType.
                var driveGroup = item as GMASGroupTargetModel;

                if (driveGroup == null)
                {
                    targetModelsCollection.Add(item);
                }
                else
                {
                    if (addGroups)
                        targetModelsCollection.Add(item);
                }
            }
        }

        /// <summary>
        /// Получить список Drive таргетов, принадлежащих мажастру
        /// </summary>
        /// <param name="target">порожденный GMASModel</param>
        /// <param name="listDriveGroupName">список Drive таргетов</param>
        /// <param name="addGroups">добавить (drive group) или нет в выходной список таргетов</param>
        public void GetMaestroDriveGroupList(TargetModel target,
            ref Dictionary<int, String> listDriveGroupName, bool addGroups = true)
        {
            // Appends to a dictionary the caller supplies, so that dictionary must not already
            // hold any of the keys produced from 1 upward, or Add throws.
            int index = 1;
            foreach (var item in this)
            {
                if (!item.ParentGMASName.Equals(target.Name)) continue;

                if (item.TargetType == TargetType.GroupReference ||
                    item.TargetType == TargetType.DriveSimpleIQGMASHost ||
                    item.TargetType == TargetType.DriveNGGMASHost ||
                    item.TargetType == TargetType.DriveIOGMASNetwork)
                    continue;

                var driveGroup = item as GMASGroupTargetModel;

                if (driveGroup == null)
                {
                    // Drives get positive keys and groups get negative keys, from one shared
                    // counter. Example: drive A, group G, drive B gives {1:A, -2:G, 3:B}; with
                    // addGroups false the group uses no number, giving {1:A, 2:B}.
                    listDriveGroupName.Add(index++, item.Name);
                }
                else
                {
                    if (addGroups)
                        listDriveGroupName.Add(-index++, item.Name);
                }
            }
        }

        /// <summary>
        /// Has the same body as the dictionary overload of GetMaestroDriveGroupList: keys follow
        /// list order, drives are positive and groups negative.
        /// </summary>
        public void GetMaestroDriveGroupListNoSort(TargetModel target,
            ref Dictionary<int, String> listDriveGroupName, bool addGroups = true)
        {
            int index = 1;
            foreach (var item in this)
            {
                if (!item.ParentGMASName.Equals(target.Name)) continue;

                if (item.TargetType == TargetType.GroupReference ||
                    item.TargetType == TargetType.DriveSimpleIQGMASHost ||
                    item.TargetType == TargetType.DriveNGGMASHost ||
                    item.TargetType == TargetType.DriveIOGMASNetwork)
                    continue;

                var driveGroup = item as GMASGroupTargetModel;

                if (driveGroup == null)
                {
                    listDriveGroupName.Add(index++, item.Name);
                }
                else
                {
                    if (addGroups)
                        listDriveGroupName.Add(-index++, item.Name);
                }
            }
        }

        /// <summary>
        /// Get maestro drive devices list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroDriveTargets(string maestroName, ref TargetModelsCollection targets)
        {
            // Appends without clearing, so results gather across calls unless the caller empties
            // targets first.
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;

                if (target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                    target.TargetType == TargetType.DriveNGGMASNetwork)
                {
                    targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Same as GetMaestroDriveTargets, narrowed to the ds402 device type, and it also appends
        /// without clearing.
        /// </summary>
        public void GetMaestroDS402DriveTargets(string maestroName, ref TargetModelsCollection targets)
        {
            foreach (var target in this)
            {
                if (!target.ParentGMASName.Equals(maestroName)) continue;

                if ((target.TargetType == TargetType.DriveSimpleIQGMASNetwork ||
                    target.TargetType == TargetType.DriveNGGMASNetwork) &&
                    target.DeviceType == DeviceTypeEnum.ds402)
                {
                    targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Get maestro groups list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroGroupTargets(string maestroName, ref TargetModelsCollection targets)
        {
            // Appends group models of the given maestro without clearing the output.
            foreach (var target in this)
            {
                if (target.ParentGMASName.Equals(maestroName) &&
                    target.TargetType == TargetType.Group)
                {
                    targets.Add(target);
                }
            }
        }

        /// <summary>
        /// Get maestro group axes list
        /// </summary>
        /// <param name="maestroName">maestro name</param>
        /// <param name="nameGroup">group name</param>
        /// <param name="targets">targets list</param>
        public void GetMaestroGroupChildrens(string maestroName, string nameGroup, ref GMASGroupAxesCollection targets)
        {
            // Gathers the group-reference models that belong to nameGroup under the maestro, keyed
            // by model Name, and then has the output collection renumber them.
            foreach (var target in this)
            {
                if (target is GMASGroupsReferenceTargetModel)
                    if (target.ParentGMASName.Equals(maestroName) &&
                        ((target as GMASGroupsReferenceTargetModel).GroupName.Equals(nameGroup)) &&
                        target.TargetType == TargetType.GroupReference)
                    {
                        targets.Add(target.Name, target as GMASGroupsReferenceTargetModel);
                    }
            }
            targets.SortAndContinuousAxesNumber();
        }

        /// <summary>
        /// Appends every direct child of the maestro. The == comparison lets a null ParentGMASName
        /// be compared instead of throwing.
        /// </summary>
        public void GetMaestroChildren(string maestroName, ref TargetModelsCollection targets)
        {
            foreach (var target in this)
            {
                if (target.ParentGMASName == maestroName)
                    targets.Add(target);
            }
        }

        public TargetModel GetMaestroGatewayChild(string maestroName, string targetName)
        {
            foreach (var target in this)
            {
                // Returns the first child of the maestro, in list order, whose Name matches
                // exactly; returns null when there is none.
                if (target.ParentGMASName == maestroName)
                if (target.Name == targetName)
                    return target;
            }

            return null;
        }

        public TargetModel GetMaestroNetworkChild(string maestroName, string targetName)
        {
            foreach (var target in this)
            {
                if (target.ParentGMASName == maestroName)
                    if (target.Name == targetName)
                        return target;
                    
            }

            return null;
        }

        /// <summary>
        /// Only GMASNetworkTargetModel instances are checked; the first one under the maestro with
        /// a matching ID wins.
        /// </summary>
        public TargetModel GetMaestroNetworkChild(string maestroName, int targetId)
        {
            foreach (var target in this)
            {
                if(target is GMASNetworkTargetModel)
                    if (target.ParentGMASName == maestroName)
                        if (target.ID == targetId)
                            return target;
            }

            return null;
        }

        public TargetModel GetMaestroNetworkChildTarget(string maestroName, string targetName)
        {
            foreach (var target in this)
            {
                if (target is GMASNetworkTargetModel)
                    if (target.ParentGMASName == maestroName)
                        if (target.Name == targetName)
                            return target;
            }

            return null;
        }

        /// <summary>
        /// Возвращает количество целей, адаптированных под конкретное устройство
        /// </summary>
        /// <param name="targetType">Тип устройства цели</param>
        /// <returns></returns>
        public int GetTargetTypeCount(TargetType targetType)
        {
            // Counts only single-axis models of the type, so models under a maestro are never
            // counted here.
            return this.Where(target => target is SingleAxisTargetModel)
                .Count(target => target.TargetType == targetType);
        }

        /// <summary>
        /// Counts every model of the type whose parent is maestroName, whatever its class.
        /// </summary>
        public int GetTargetTypeCount(string maestroName, TargetType targetType)
        {
            return this.Count(target => target.TargetType == targetType &&
                                        target.ParentGMASName.Equals(maestroName));
        }

        /// <summary>
        /// Return next ID for devices connected to maestro
        /// </summary>
        /// <param name="targetType">device target type</param>
        /// <param name="maestroName">maestro name</param>
        /// <returns>next ID for this device type</returns>
        public int GetIdInMaestro(TargetType targetType, string maestroName)
        {
            // Returns the largest ID already used under the maestro, with a floor that depends on
            // the case. maestroName must be both the maestro's dictionary key and the value its
            // children hold in ParentGMASName. An unknown maestro yields 0.
            int id;

            var maestroTarget = GetTarget(maestroName);

            if (maestroTarget == null)
                return 0;

            //Id generation for CAN maestro
            if (maestroTarget.IsCanMaestro())
            {
                // Id generation for CAN maestro groups
                if (targetType == TargetType.Group)
                {
                    // CAN groups start at 127, so with no groups the result is 127; with groups
                    // having IDs 128 and 130 it is 130.
                    id = 127;
                    foreach (var target in this)
                    {
                        if (target.ParentGMASName.Equals(maestroName) && (target.TargetType == TargetType.Group))
                        {
                            id = Math.Max(id, target.ID);
                        }
                    }

                    return id;
                }

                // CAN devices and group references are measured separately from groups, with a
                // floor of 0.
                id = 0;
                // Id generation for CAN maestro devices or groups references
                foreach (var target in this)
                {
                    if (target.ParentGMASName.Equals(maestroName) && (target.TargetType != TargetType.Group))
                    {
                        id = Math.Max(id, target.ID);
                    }
                }

                return id;
            }

            //Generate ID for EtherCAT networks
            id = -1;
            // For non-CAN maestros every child counts and the floor is -1, so a maestro with no
            // children yields -1.
            foreach (var target in this)
            {
                if (target.ParentGMASName.Equals(maestroName))
                {
                    id = Math.Max(id, target.ID);
                }
            }

            return id;
        }
        
        /// <summary>
        /// Finds the network twin of a host drive and returns its ID, or 0 if it does not exist.
        /// </summary>
        private int GetNetworkId(string name, string parentMaestroName, TargetType targetType)
        {
            var deviceName = name;
            // Drops the maestro name plus one separator character. Example: "M1_Axis2" under "M1"
            // becomes "Axis2". A name equal to the maestro name makes Substring throw, because the
            // start index then passes the string's end.
            if (name.StartsWith(parentMaestroName))
                deviceName = name.Substring(parentMaestroName.Length + 1);

            // A SimpleIQ host maps to the SimpleIQ network type; every other host type maps to the
            // NG network type.
            var tType = TargetType.DriveNGGMASNetwork;
            if (targetType == TargetType.DriveSimpleIQGMASHost)
                tType = TargetType.DriveSimpleIQGMASNetwork;

            var target = GetTarget(deviceName, tType, parentMaestroName);
            if (target == null)
                return 0;

            return target.ID;
        }

        /// <summary>
        /// Rebuilds the whole map from the current list order. Two models that share a
        /// DictionaryName make Add throw, leaving the map only partly filled.
        /// </summary>
        public void RebuildNames()
        {
            _targetNames.Clear();
            for (int it = 0; it < Count; it++)
            {
                _targetNames.Add(this[it].DictionaryName, it);
            }
        }

        /// <summary>
        /// Maps DictionaryName to list index with the default case-sensitive comparer. Every change
        /// to the list must keep it in step, or the name indexer returns the wrong model.
        /// </summary>
        private Dictionary<string, int> _targetNames = new Dictionary<string, int>();


        public TargetModel GetSingleAxisTargetByName(string name)
        {
            TargetModel selectedTargetModel = null;

            // Matches on Name rather than DictionaryName, ignoring case under invariant culture,
            // and returns the first single-axis match in list order or null.
            var matchingTargets = this.Where(t => (t is SingleAxisTargetModel) && string.Equals(t.Name, name, StringComparison.InvariantCultureIgnoreCase));
            selectedTargetModel = matchingTargets.FirstOrDefault();

            return selectedTargetModel;
        }
    }
}
