/*
 * Plain data carrier for an area record: code, name, Spell, numeric level, enabled flag and
 * InsideCode, with no behaviour of its own.
 */
namespace DALREREL.TORNEVEL.Pub.Application.Dtos
{
    public class AreaDto
    {
		public virtual string AreaCode { get; set; }

		public virtual string AreaName { get; set; }

		public virtual string Spell { get; set; }

		public virtual int AreaLevel { get; set; }

		public virtual bool Enabled { get; set; }

		public virtual string InsideCode { get; set; }
	}
}
