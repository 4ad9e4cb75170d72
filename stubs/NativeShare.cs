// Stand-in for the NativeShare plugin: Share prints the subject and text instead of opening the share sheet.
using UnityEngine;

public class NativeShare
{
	private string subject = string.Empty;
	private string text = string.Empty;

	public NativeShare SetSubject(string subject)
	{
		this.subject = subject;
		return this;
	}

	public NativeShare SetText(string text)
	{
		this.text = text;
		return this;
	}

	public void Share()
	{
		Debug.Log("share: subject=\"" + subject + "\" text=\"" + text + "\"");
	}
}
