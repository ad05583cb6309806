using System;
using System.Collections.Generic;
using Common.Logging;
using SyreLio.Core.Base;

namespace SyreLio.Activity.Model
{
	/// <summary>
	/// Process-wide cache of the activities by class: the first lookup of a type takes its
	/// object from the object definitions (ClassFactory), later lookups return that object.
	/// </summary>
	public class ActivityModelRepository
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(ActivityModelRepository));
		private static ActivityModelRepository _instance;
		private static readonly object syncRoot = new object();

		private readonly Dictionary<Type, IActivityModel> _activities = new Dictionary<Type, IActivityModel>();

		/// <summary>
		/// The activity classes of the application, in the order their pages are offered.
		/// </summary>
		private static readonly List<Type> _activitiesTypes = new List<Type>
		{
			typeof(SystemConfigActivityModel),
			typeof(DriveSetupAndMotionActivityModel),
			typeof(DriveProgrammingActivityModel),
			typeof(GmasSetupAndMotionActivityModel),
			typeof(GmasProgrammingActivityModel)
		};

		private ActivityModelRepository()
		{
		}

		public static ActivityModelRepository Instance
		{
			get
			{
				lock (syncRoot)
				{
					return _instance ?? (_instance = new ActivityModelRepository());
				}
			}
		}

		public List<Type> ActivitiesTypes
		{
			get { return _activitiesTypes; }
		}

		/// <summary>
		/// Null when the type is null or the object definitions hold no activity of that type;
		/// only found activities are cached.
		/// </summary>
		public IActivityModel this[Type type]
		{
			get
			{
				if (type == null)
					return null;
				lock (_activities)
				{
					IActivityModel activity;
					if (_activities.TryGetValue(type, out activity))
						return activity;
					activity = ClassFactory.Instance.GetObject(type) as IActivityModel;
					if (activity != null)
						_activities[type] = activity;
					else
						log.Warn(string.Format("Activity not found for type '{0}'", type));
					return activity;
				}
			}
		}
	}
}
