/*
 * Turns one server response line into a tree of nodes. Parenthesized groups become nested ImapNode
 * objects, quoted and bare words become strings, and an upper-case NIL becomes null. A {n} marker
 * becomes the byte array at index n of the response's literal list. An ImapParser supplies the
 * characters and the ImapResponse supplies the literals. The node keeps the Encoding so that
 * byte-array entries can be read back as text.
 */
using System;
using System.Collections;
using System.Text;

namespace ZalvoLio.Frame.Mail.Net {
	internal class ImapNode {
		private readonly Encoding _encoding;
		private readonly ArrayList _nodes;
		public int Count {
			get {
				return _nodes.Count;
			}
		}
		/// <summary>
		/// With group set, parsing must start at '(' and end at the matching ')'. Running out of
		/// input first, or meeting ')' outside a group, throws ParsingError. Example: (A "b c" NIL)
		/// yields one child group holding "A", "b c" and null.
		/// </summary>
		private ImapNode(ImapParser parser, ImapResponse response,
			bool group, Encoding encoding) {
			if (group) {
				if (parser.Current != '(') {
					throw new ImapException("Unable to parse server response.",
						ImapExceptionStatus.ParsingError);
				}
				parser.Next();
			}
			parser.SkipSpaces();
			_nodes = new ArrayList();
			_encoding = encoding;
			while (!parser.EOF) {
				switch (parser.Current) {
					case '(': {
							ImapNode g = new ImapNode(parser, response, true, _encoding);
							_nodes.Add(g);
							break;
						}
					case ')':
						if (!group) {
							throw new ImapException("Unable to parse server response.",
								ImapExceptionStatus.ParsingError);
						}
						parser.Next();
						return;
					case '{': {
							int n = parser.ReadLiteral();
							byte[] b = response.GetLiteral(n);
							_nodes.Add(b);
							break;
						}
					case '\"': {
							string a = parser.ReadQuotedString();
							_nodes.Add(a);
							break;
						}
					default: {
							string a = parser.ReadAtomString();
							if (String.Compare(a, "NIL") == 0) {
								_nodes.Add(null);
							} else {
								_nodes.Add(a);
							}
							break;
						}
				}
				parser.SkipSpaces();
			}
			if (group) {
				throw new ImapException("Unable to parse server response.",
					ImapExceptionStatus.ParsingError);
			}
		}
		public object GetNode(int n) {
			return _nodes[n];
		}
		public string GetStringNode(int n) {
			return ToString(_nodes[n], _encoding);
		}
		public static ImapNode Parse(string source, ImapResponse response, Encoding encoding) {
			return new ImapNode(new ImapParser(source), response, false, encoding);
		}
		/// <summary>
		/// Strings pass through and byte arrays are decoded whole. Anything else, including null
		/// from NIL or a nested group, gives null.
		/// </summary>
		public static string ToString(object node, Encoding encoding) {
			string a = node as string;
			if (a != null) {
				return a;
			}
			byte[] b = node as byte[];
			if (b != null) {
				return encoding.GetString(b, 0, b.Length);
			}
			return null;
		}
	}
}
