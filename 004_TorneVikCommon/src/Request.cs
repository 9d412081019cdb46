/*
 * Abstract base for requests whose default validation passes the concrete instance to
 * ValidationUtil.
 */
using System.ComponentModel.DataAnnotations;
using ProtoBuf;

namespace TorneVik.Common
{
public abstract class Request : IValidatable
{
	protected Request () { }

	public virtual ValidationResult IsValid ()
	{
		return ValidationUtil.Validate (this);
	}
}

} // namespace
