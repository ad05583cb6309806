using System.Collections.Generic;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Target.Model
{
	/// <summary>
	///   The interface provides the access to the target list
	/// </summary>
	public interface ITargetModelsCollection
	{
		/// <summary>
		///   Indexer of the target list
		/// </summary>
		TargetModel this[string name]
		{
			get;
		}

		/// <summary>
		///   checks if target exists
		/// </summary>
		/// <param name="name">name of the target to be searched</param>
		/// <param name="keySensitive">is in upper and lower cases</param>
		/// <returns>if target exists</returns>
		bool Contains(string name, bool keySensitive);

		/// <summary>
		///   checks if target exists
		/// </summary>
		/// <param name="target">target object to be searched</param>
		/// <param name="keySensitive">is in upper and lower cases</param>
		/// <returns>if target exists</returns>
		bool Contains(TargetModel target, bool keySensitive);

		/// <summary>
		///   checks if target exists
		/// </summary>
		/// <param name="target">target object to be searched</param>
		/// <param name="keySensitive">is in upper and lower cases</param>
		/// <returns>if target exists</returns>
		bool Contains(TargetModel target, string newName, bool keySensitive);

		/// <summary>
		///   checks if target has the same ID as the name GMAS
		/// </summary>
		/// <param name="target">target object to be searched</param>
		///<param name="nameGmas">name of the GMAS</param>
		/// <param name="newId">id to be checked the validity</param>
		///<param name="name">name to be checked the validity</param>
		/// <returns>if target has the same ID as the name GMAS</returns>
		bool ContainsIdInMaestro(TargetModel target, string name, string nameGmas, int newId);

		/// <summary>
		///   Gets the target by its ordinal index in the collection.
		/// </summary>
		/// <param name="index">Index to be searched.</param>
		/// <returns>TargetModel</returns>
		TargetModel GetTarget(int index);

		/// <summary>
		///   Gets the target by its name and type.
		/// </summary>
		/// <param name="name">name to be searched.</param>
		/// <param name="targetType">targetType to be searched.</param>
		/// <param name="parentGMASName">GMAS name in case that target type is DriveNG.</param>
		/// <returns>TargetModel</returns>
		TargetModel GetTarget(string name, TargetType targetType, string parentGMASName);

		/// <summary>
		///   Gets the target by its full name.
		/// </summary>
		/// <param name="fullName">Full name to search (i.e. [target name].[target type].[MaestroName]).</param>
		/// <example> Drive.DriveNG.Maestro2 </example>
		/// <returns>TargetModel</returns>
		TargetModel GetTarget(string fullName);

		/// <summary>
		///   Gets all targets of type Maestro in the maestro collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		void GetMaestroTargets(ref TargetModelsCollection targets);

		/// <summary>
		///   Gets all targets of type GMAS in the collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		void GetGmasTargets(ref TargetModelsCollection targets);

		/// <summary>
		///   Gets all targets of type PMAS in the collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		void GetPmasTargets(ref TargetModelsCollection targets);

		/// <summary>
		///   Gets all targets of type DriveNG in the collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		/// <param name="clearList">if to clear the list</param>
		void GetNGTargets(ref TargetModelsCollection targets, bool clearList = true);

		/// <summary>
		///   Gets all targets of type Simple IQ in the collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		/// <param name="clearList">if clear list </param>
		void GetSimpleIQTargets(ref TargetModelsCollection targets, bool clearList = true);

		/// <summary>
		///   Gets all targets of type DriveSimpleIQ or DriveNG in the collection.
		/// </summary>
		/// <param name="targets">The targets. out parameter.</param>
		void GetSingleAxisTargetTargets(ref TargetModelsCollection targets);

		/// <summary>
		///   Gets all selected targets in the collection.
		/// </summary>
		/// <param name="targets">out parameter. selected targets.</param>
		void GetSelectedTargets(ref TargetModelsCollection targets);

		/// <summary>
		///   Gets the targets by target type in the collection.
		/// </summary>
		/// <param name="targetType">The target type to be searched.</param>
		/// <param name="targets">out parameter. targets of the specified type.</param>
		void GetTargetsByTargetType(TargetType targetType, ref TargetModelsCollection targets);

		/// <summary>
		/// Gets all the targets of the type in the collection.
		/// </summary>
		/// <param name="type">the type of the targets.</param>
		/// <param name="targets">out parameter. targets of the specified type.</param>
		void GetTargetsByType(System.Type type, ref TargetModelsCollection targets);

		/// <summary>
		/// Gets all the targets by type and are active in the collection.
		/// </summary>
		/// <param name="type">the type of the targets.</param>
		/// <param name="targets">out parameter. targets of the specified type.</param>
		void GetActiveTargetsByType(System.Type type, ref TargetModelsCollection targets);

		/// <summary>
		/// Gets all selected the targets by type in the collection.
		/// </summary>
		/// <param name="type">the type of the targets.</param>
		/// <param name="targets">out parameter. targets of the specified type.</param>
		void GetSelectedTargetsByType(System.Type type, ref TargetModelsCollection targets);

		/// <summary>
		///   Gets targets of type Gas CAN in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets: out parameter.</param>
		/// <param name="checkTargetDeviceTypeWhenOffline">if to check device target (needed when off-line).</param>
		void GetMaestroGatewayCANTargets(string maestroName, ref TargetModelsCollection targets, bool checkTargetDeviceTypeWhenOffline = false);

		/// <summary>
		///   Gets targets of type Gas Ethercat in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets: out parameter.</param>
		void GetMaestroGatewayEthercatTargets(string maestroName, ref TargetModelsCollection targets);

		/// <summary>
		///   Gets targets of type DriveNGGMASNetwork in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets: out parameter.</param>
		void GetMaestroNetworkNGTargets(string maestroName, ref TargetModelsCollection targets);

		/// <summary>
		///   Gets targets of type network in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets (out parameter).</param>
		void GetMaestroNetworkTargets(string maestroName, ref TargetModelsCollection targets);

		/// <summary>
		///   Gets drive targets in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets (out parameter).</param>
		void GetMaestroDriveTargets(string maestroName, ref TargetModelsCollection targets);

		/// <summary>
		///   Gets the child targets in the collection by maestro name.
		/// </summary>
		/// <param name="maestroName">The name of the parent maestro.</param>
		/// <param name="targets">The found targets (out parameter).</param>
		void GetMaestroChildren(string maestroName, ref TargetModelsCollection targets);

		/// <summary>
		///   fill the list driveGroupName with the drive and its drive groups names.
		/// </summary>
		/// <param name="target">The target (should be of type maestro).</param>
		/// <param name="listDriveGroupName">the dictionary to be filled</param>
		/// <param name="addGroups">if to add the groups</param>
		void GetMaestroDriveGroupList(TargetModel target,
			ref Dictionary<int, string> listDriveGroupName, bool addGroups = true);

		/// <summary>
		/// Same contract as GetMaestroDriveGroupList, but the entries are not sorted.
		/// </summary>
		void GetMaestroDriveGroupListNoSort(TargetModel target,
			ref Dictionary<int, string> listDriveGroupName, bool addGroups = true);

		/// <summary>
		///   Gets target count by type.
		/// </summary>
		/// <param name="targetType">targetType</param>
		/// <returns>Count of this type in the collection. if not exist count is 0.</returns>
		int GetTargetTypeCount(TargetType targetType);

		/// <summary>
		///   Gets target count by type and GmasName.
		/// </summary>
		/// <param name="nameGMAS">the maestro name</param>
		/// <param name="targetType">targetType</param>
		/// <returns>Count of this type in the collection. if not exist count is 0.</returns>
		int GetTargetTypeCount(string nameGMAS, TargetType targetType);

		/// <summary>
		/// Returns an ID within the named Maestro for the given target type.
		/// </summary>
		int GetIdInMaestro(TargetType targetType, string nameGmas);
	}
}
