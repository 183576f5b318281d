using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// TinyXmlReader - Parses an xml string one tag at a time
///    Call constructor with string data
///    Call Read() until no more tags
/// </summary>
public class TinyXmlReader
{
	// public properties
	public bool isOpeningTag = false;			// true if tag is not ending tag
	public string tagName = string.Empty;		// next tag's name
	public string content = string.Empty;		// content between tags
	
	// private vars
	private String xmlString = string.Empty;	// the whole xml string
	/// <summary>
	/// Starts at 0. It becomes -1 once no further '&lt;' exists, and then every Read returns false.
	/// </summary>
	private int idx;							// current index for our search
	
	// TinyXmlReader - Constructor
	public TinyXmlReader(String newXmlString)
	{
		xmlString = newXmlString;
	}

	private int IndexOf(char _c, int _i)
	{
		for (int i=_i; i<xmlString.Length; i++)
		{
			if (xmlString[i] == _c)
			{
				return i;
			}
		}
		return -1;
	}

	public bool Read()
	{
		// jump to end of previous tag
		if (idx > -1) {
			// idx sits on the previous tag's '>', so this finds the start of the next tag.
			idx = xmlString.IndexOf("<" , idx);
		}
		
		if (idx == -1) {
			return false;
		}
		
		// we are between < and >
		idx++;
		
		// if found a '>', we need to
		// find either ' ' or '>' to get tag name
		int newIdx = IndexOf('>' , idx);
		// The name ends at the first space or '>', so "<item id=\"a\">" gives "item".
		int spaceIdx = IndexOf(' ' , idx);
		
		// if the space is after the end of the tag, don't take it into account
		if (spaceIdx == -1 || newIdx < spaceIdx)
		{
			spaceIdx = newIdx;
		}
		
		// A '<' with no closing '>' ends reading.
		if (newIdx == -1)
		{
			return false;
		}
		
		// now we have at least a tag name where idx is located
		// remove optional attributes
		tagName = xmlString.Substring(idx, spaceIdx - idx);
		idx = newIdx;
		
		// if we find a '/' at the beginning
		// this is an ending tag
		if (tagName.StartsWith("/"))
		{
			isOpeningTag = false;
			tagName = tagName.Remove(0 , 1);
		}
		else
		{
			isOpeningTag = true;
		}
		
		// now see if this (non ending tag) has
		// some content between tag and the next one
		if (isOpeningTag)
		{
			// Content is the trimmed text up to the next '<', e.g. "<Yes> OK </Yes>" gives "OK".
			// An opening tag with nothing after it returns false.
			int charBetweenTags = xmlString.IndexOf("<" , idx);		// find the end of this tag
			if (charBetweenTags == -1)
			{
				return false;
			}
			
			// get total char count between > and <
			// idx points to '>'
			content = xmlString.Substring(idx + 1 , charBetweenTags - idx - 1);
			
			// trim trailing '\r' '\n' '\t' ' '
			content = content.Trim();
		}
		
		return true;
	}
	
	public bool Read(string endingTag)
	{
		// Read from current pointer
		// see if we arrived to ending tag
		bool success = Read();
		
		// Reaching the closing endingTag returns false, which ends loops such as while
		// (Read("Localization")).
		if (tagName == endingTag && isOpeningTag == false)
		{
			success = false;
		}
		
		return success;
	}
}
