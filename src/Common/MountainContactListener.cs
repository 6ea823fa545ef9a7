/*
 * Keeps a Player's OnMountain flag matched to its overlap with a Mountain. Persist sets the flag
 * while a contact point lasts, and Remove clears it when the point ends. Each method tests both
 * shape orders, because either body can arrive as Shape1.
 */
using Box2DX.Dynamics;

namespace Restibo.Common
{
	public class MountainContactListener : ContactListener
	{
		public override void Persist(ContactPoint point)
		{
			if (point.Shape2.GetBody().GetUserData() is Mountain && point.Shape1.GetBody().GetUserData() is Player)
			{
				((Player)point.Shape1.GetBody().GetUserData()).OnMountain = true;
			}
			if (point.Shape1.GetBody().GetUserData() is Mountain && point.Shape2.GetBody().GetUserData() is Player)
			{
				((Player)point.Shape2.GetBody().GetUserData()).OnMountain = true;
			}
		}

		public override void Remove(ContactPoint point)
		{
			if (point.Shape2.GetBody().GetUserData() is Mountain && point.Shape1.GetBody().GetUserData() is Player)
			{
				((Player)point.Shape1.GetBody().GetUserData()).OnMountain = false;
			}
			if (point.Shape1.GetBody().GetUserData() is Mountain && point.Shape2.GetBody().GetUserData() is Player)
			{
				((Player)point.Shape2.GetBody().GetUserData()).OnMountain = false;
			}
		}
	}
}
