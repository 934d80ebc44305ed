/*
 * Common base for reward configurations. It carries the configuration name that equality and
 * hashing are built on.
 */
using System;

namespace PetriNetBase.Reward
{
	[Serializable()]
	public abstract class RewardBase : object
	{
		internal RewardBase()
		{
		}

		protected RewardBase(string configurationName)
		{
			this.ConfigurationName = configurationName;
		}

		public string ConfigurationName { get; set; }

		protected bool Equals(RewardBase other)
		{
			return string.Equals(this.ConfigurationName, other.ConfigurationName);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			// Because the types must match exactly, rewards of different subclasses are never
			// equal, even with the same name.
			if (obj.GetType() != this.GetType())
				return false;
			return this.Equals((RewardBase)obj);
		}

		public override int GetHashCode()
		{
			// A null name hashes to 0 instead of throwing.
			if (this.ConfigurationName == null)
				return 0;
			return this.ConfigurationName.GetHashCode();
		}
	}
}
