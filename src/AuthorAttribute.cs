/* AuthorAttribute.cs */

using System;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public class AuthorAttribute : Attribute
{
	public AuthorAttribute(string author)
	{
		Author = author;

		// Version defaults to "?" and Email to an empty string unless set through named arguments
		// where the attribute is applied.
		Version = "?";
		Email = String.Empty;
	}

	public string Author { get; set; }

	public string Version { get; set; }

	public string Email { get; set; }
}
