/*
 * Decodes a compressed bit stream into bytes laid out as elements of 1 to 4 bytes.
 * uncompressedData binds the input to a bit reader, and decode_stream reads a header and then
 * decodes each byte position of the elements (a phase) separately: zero fill, constant fill, a raw
 * byte-aligned copy, or a prefix-code tree over the byte values listed by a 256-bit presence map.
 * For 4-byte elements an optional step then undoes bias, scaling and delta coding. The symbol
 * table, tree, stack and reconstruct settings are instance fields, so within a phase the bitmap,
 * tree and data steps must run in that order.
 */
namespace SelreVel.Core.Util
{
	internal class AGCompression
	{
		/*
		 * A decompressor designed for raw data
		 * sequences with an element size of 4.  These data
		 * are most common in financial applications.
		 */

		private class BSTREAM
		{
			public int cp;
			public int size;
			public int bpos;
			public byte[] xmap;
		}

		/// <summary>
		/// Tree nodes with left and right links; a link below 512 is another node, and 512 or more
		/// is a leaf, either 512 plus a byte value or a run count shifted left by 8 plus a byte
		/// value.
		/// </summary>
		private int[][] lrtab;
		private const int _LEFT = 0;
		private const int _RIGHT = 1;
		private int[] chlookup;
		private int chcount;
		private const int LEAF_SINGLE = 1;
		private const int LEAF_SPAN = 2;
		private const int JOIN_LEAVES = 3;
		private static readonly int[] BSTREAMansize = new int[] {
			3, 4, 5, 6, 7, 8, 12, 16
		};
		private int stackix;
		private int upix;
		private int[] ustack;
		private int rootix;
		// scaling factors for data value pre-conditioning
		private static readonly int[][] scm = new int[][] {
			new int[] {2, 5, 10},
			new int[] {4, 25, 100},
			new int[] {8, 125, 1000},
			new int[] {16, 625, 10000},
			new int[] {32, 3125, 100000},
			new int[] {64, 15625, 1000000},
			new int[] {128, 78125, 10000000},
			new int[] {256, 390625, 100000000}
		};

		public AGCompression()
		{
			chlookup = new int[256];
			lrtab = new int[512][];
			for (int i = 0; i < 512; ++i)
			{
				lrtab[i] = new int[2];
				
			}
			tmpOutputDataBuffer = new byte[MAX_DECOMPRESS_LEN];
		}

		private void bind_bstream(BSTREAM b, byte[] buf)
		{
			b.size = buf.Length * 8;
			b.xmap = buf;
			b.bpos = 0;
			b.cp = 0;
		}

		private void fill_phase(byte[] d, int n, int phase, int np, int ch)
		{
			int i = n;
			int p = phase;
			while ((i--) != 0)
			{
				d[p] = (byte)ch;
				p += np;
			}
		}

		private void get_bytes(BSTREAM b, byte[] d, int n, int phase, int np)
		{
			int i = n;
			while ((i--) != 0)
			{
				d[phase] = b.xmap[b.cp++];
				phase += np;
			}

			b.bpos += n << 3;
		}

		/// <summary>
		/// Skips to the next byte boundary: bpos 13 becomes 16 and cp moves past the partly read
		/// byte; an aligned stream is left unchanged.
		/// </summary>
		private void byte_align_stream(BSTREAM b)
		{
			if ((b.bpos & 0x7) != 0)
			{
				b.bpos = (b.bpos + 8) & ~0x7;
				b.cp++;
			}
		}

		/// <summary>
		/// Bits are read most significant first: at bpos 7 the mask is 0x01, and cp moves to the
		/// next byte after that read.
		/// </summary>
		private int xgetabit(BSTREAM b)
		{
			int cb = (b.bpos++) & 7;
			byte ch = b.xmap[b.cp];
			if (cb == 7)
			{
				b.cp++;
			}
			return (ch & (0x80 >> cb)) != 0 ? 1 : 0;
		}

		private int wget_bits(BSTREAM b, int count)
		{
			int a = 0;
			while ((count--) != 0)
			{
				a <<= 1;
				byte ch = b.xmap[b.cp];
				int cb;
				if ((cb = (b.bpos++) & 7) == 7)
				{
					b.cp++;
				}
				if ((ch & (0x80 >> cb)) != 0)
				{
					a++;
				}
			}
			return a;
		}

		private int xget_bits(BSTREAM b, int count)
		{
			return wget_bits(b, count);
		}

		/////////////////
		///'/' RECONSTRUCT LOGIC 
		/////////////////

		private int pop()
		{
			if (stackix == 0)
				return 0;
			return ustack[--stackix];
		}

		private void push(int el)
		{
			ustack[stackix++] = el;
		}

		/// <summary>
		/// Reads the tree in postfix order: 0 or 10 names a leaf, with mode choosing which of them
		/// is a single symbol and which a run, and 11 joins the top two stack items into a new
		/// node. The join that finds one item left ends the tree; if no node was built, the lone
		/// leaf becomes the right child of node 0, reached by a 1 bit.
		/// </summary>
		private void decode_tree(BSTREAM b)
		{
			int mode = xgetabit(b);
			int mlt = xget_bits(b, 3) + 1;
			int mlc = xget_bits(b, 3) + 1;
			stackix = 0;
			upix = 0;
			for (;;)
			{
				int tag;
				if (xgetabit(b) == 0)
				{
					tag = (mode != 0) ? LEAF_SINGLE : LEAF_SPAN;
				}
				else if (xgetabit(b) == 0)
				{
					tag = (mode != 0) ? LEAF_SPAN : LEAF_SINGLE;
				}
				else
				{
					tag = JOIN_LEAVES;
				}

				if (tag == LEAF_SPAN)
				{
					int a = xget_bits(b, mlt) + 3;
					a <<= 8;
					int train = a + chlookup[xget_bits(b, mlc)];
					push(train);
				}
				else if (tag == LEAF_SINGLE)
				{
					int a = 512 + chlookup[xget_bits(b, mlc)];
					push(a);
				}
				else if (tag == JOIN_LEAVES)
				{
					if (stackix == 1)
					{
						if (upix == 0)
						{
							lrtab[upix][_RIGHT] = pop();
							lrtab[upix++][_LEFT] = -1;
						}
						rootix = upix - 1;
						return;
					}
					lrtab[upix][_RIGHT] = pop();
					lrtab[upix][_LEFT] = pop();
					push(upix++);
				}
			}
		}

		private void map_literal(int byte_offset, int bits)
		{
			int n;
			int b = 0;
			n = 0x80;
			for (; b < 8; ++b)
			{
				if ((bits & n) != 0)
				{
					chlookup[chcount++] = b + 8 * byte_offset;
				}
				n >>= 1;
			}
		}

		private void map_ones(int byte_offset, int nbytes)
		{
			for (int i = 0; i < nbytes; ++i)
			{
				for (int b = 0; b < 8; ++b)
				{
					chlookup[chcount++] = b + 8 * (i + byte_offset);
				}
			}
		}

		/// <summary>
		/// Fills chlookup in ascending order. A leading 0 means 32 literal map bytes. 10 starts a
		/// coded map where each step is 0 plus 8 bits, 10 plus one bit for a byte of all ones or
		/// all zeros, or 11, a ones bit and a 3-bit index into BSTREAMansize for a run of such
		/// bytes. 11 means only the map byte at offset 0, the bytes at 15 and 16, or one byte at a
		/// 5-bit offset are given.
		/// </summary>
		private void decode_bitmap(BSTREAM b)
		{
			chcount = 0;
			int i, rle, a, ab;
			if (xgetabit(b) != 0)
			{
				if (xgetabit(b) == 0)
				{
					ab = 0;
					while (ab < 32)
					{
						if (xgetabit(b) == 0)
						{
							map_literal(ab, xget_bits(b, 8));
							ab++;
						}
						else if (xgetabit(b) == 0)
						{
							if (xgetabit(b) != 0)
							{
								map_ones(ab, 1);
							}
							ab++;
						}
						else
						{
							int onescode = xgetabit(b);
							a = xget_bits(b, 3);
							if (onescode != 0)
								map_ones(ab, BSTREAMansize[a]);
							ab += BSTREAMansize[a];
						}
					}
					return;
				}
				if (xgetabit(b) == 0)
				{
					ab = 1;
					rle = 0;
				}
				else if (xgetabit(b) == 0)
				{
					ab = 2;
					rle = 15;
				}
				else
				{
					ab = 1;
					rle = xget_bits(b, 5);
				}
				for (i = 0; i < ab; ++i)
				{
					map_literal(rle + i, xget_bits(b, 8));
				}
				return;
			}
			ab = 0;
			while (ab < 32)
			{
				map_literal(ab, xget_bits(b, 8));
				ab++;
			}
		}

		/// <summary>
		/// Walks from rootix one bit per step until a value of 512 or more, writing its low byte to
		/// every phc-th slot. lpm counts repeats left: a single leaf (value &gt;&gt; 8 is 2) sets
		/// none, a run leaf sets value &gt;&gt; 8, so a run of 3 writes its byte 4 times.
		/// </summary>
		private void decode_data(BSTREAM b, byte[] buf, int n,
		   int ph, int phc)
		{
			int i = 0;
			int lpm;
			lpm = 0;
			int p = ph;
			while ((n--) != 0)
			{
				if ((lpm--) == 0)
				{
					i = rootix;
					do
					{
						i = lrtab[i][xgetabit(b)];
					} while (i < 512);
					if ((i >> 8) == 2)
					{
						lpm = 0;
					}
					else
					{
						lpm = i >> 8;
					}
				}
				if (buf != null)
					buf[p] = (byte)i;
				p += phc;
			}
		}

		/// <summary>
		/// Phase codes: 00 zero fill, 01 fill with an 8-bit constant, 11 bitmap, tree and data, 10
		/// raw bytes after alignment.
		/// </summary>
		private void decode_phase(BSTREAM b, byte[] obuf,
				    int n, int phase, int np)
		{
			int ch;
			if (xgetabit(b) == 0)
			{
				if (xgetabit(b) == 0)
				{
					// memset fill
					fill_phase(obuf, n, phase, np, 0);
				}
				else
				{
					ch = xget_bits(b, 8);
					fill_phase(obuf, n, phase, np, ch);
				}
			}
			else if (xgetabit(b) != 0)
			{
				decode_bitmap(b);
				decode_tree(b);
				decode_data(b, obuf, n, phase, np);
			}
			else
			{
				// buffer(memcpy)
				byte_align_stream(b);
				get_bytes(b, obuf, n, phase, np);
			}
		}

		private int issigned, hex80bias, scaling, exponent;
		private int deltas, delta_fwd, delta_base, dbased;
		private int scalar;

		private void decode_reconstruct(BSTREAM b, int np)
		{
			issigned = xgetabit(b);
			hex80bias = xgetabit(b);
			scaling = xget_bits(b, 2);
			if (scaling != 0)
			{
				exponent = xget_bits(b, 3);
				// The column picks powers of 2, 5 or 10 and the row the power: scaling 3 with
				// exponent 1 gives 100.
				scalar = scm[exponent][scaling - 1];
			}
			dbased = 0;
			if ((deltas = xgetabit(b)) != 0)
			{
				delta_fwd = xgetabit(b);
				delta_base = xget_bits(b, np * 8);
			}
			else
			{
				if ((dbased = xgetabit(b)) != 0)
				{
					delta_base = xget_bits(b, np * 8);
				}
			}
		}

		/// <summary>
		/// Works on little-endian 4-byte values in this order: subtract 128, multiply by scalar,
		/// then either a running sum or difference from delta_base, or add delta_base to each.
		/// Forward deltas with base 100 turn 5 and -2 into 105 and 103.
		/// </summary>
		private void rebuild4(byte[] vector, int n)
		{
			int i;
			int datum;

			if (hex80bias != 0)
			{
				for (i = 0; i < n; ++i)
				{
					datum = (int)BytePacker.unpack4ByteNum(vector, i * 4);
					datum -= 128;
					BytePacker.pack4ByteNum(vector, i * 4, datum);
				}
			}
			if (scaling != 0)
			{
				for (i = 0; i < n; ++i)
				{
					datum = (int)BytePacker.unpack4ByteNum(vector, i * 4);
					datum *= scalar;
					BytePacker.pack4ByteNum(vector, i * 4, datum);
				}
			}
			if (deltas != 0)
			{
				int sv = delta_base;
				for (i = 0; i < n; ++i)
				{
					datum = BytePacker.unpack4ByteNum(vector, i * 4);
					int t = (delta_fwd != 0) ? sv + datum : sv - datum;
					datum = t;
					sv = t;

					BytePacker.pack4ByteNum(vector, i * 4, datum);
				}
			}
			else
			{
				if (dbased != 0)
				{
					for (i = 0; i < n; ++i)
					{
						datum = BytePacker.unpack4ByteNum(vector, i * 4);
						datum += (int)delta_base;
						BytePacker.pack4ByteNum(vector, i * 4, datum);
					}
				}
			}
		}

		private void reconstruct_stream(byte[] vector, int n, int elsize)
		{
			if (elsize == 4)
				rebuild4(vector, n);
		}

		/// <summary>
		/// The count takes 8 or 16 bits plus one, so n is 1 to 256 or 1 to 65536; if n * elsize
		/// exceeds obuf, 0 bytes result. Phase i is byte i of each element, so phase 0 holds the
		/// least significant bytes for rebuild4.
		/// </summary>
		private int decode_stream(BSTREAM b, byte[] obuf)
		{
			int bytemandatory;
			int reconstruct;
			int elsize;
			int n;
			bytemandatory = xgetabit(b);
			reconstruct = xgetabit(b);
			elsize = xget_bits(b, 2) + 1;
			n = xget_bits(b, (bytemandatory != 0) ? 8 : 16) + 1;
			if(n*elsize > obuf.Length)
			{
				return 0;
			}
			if (reconstruct != 0)
			{
				decode_reconstruct(b, elsize);
			}
			int i;
			for (i = 0; i < elsize; ++i)
			{
				decode_phase(b, obuf, n, i, elsize);
			}
			if(obuf != null && reconstruct != 0)
			{
				reconstruct_stream(obuf, n, elsize);
			}
			return n * elsize;
		}

		private const int MAX_DECOMPRESS_LEN = 65536;
		private byte[] tmpOutputDataBuffer;
		private int decompress(byte[] s, byte[] o)
		{
			ustack = new int[32];
			BSTREAM b = new BSTREAM();
			bind_bstream(b, s);
			return decode_stream(b, o);
		}

		/// <summary>
		/// The 65536-byte buffer is reused by each call, so the decoded prefix is copied into a new
		/// array of exact length.
		/// </summary>
		public byte[] uncompressedData(byte[] inData)
		{
			int decompressedLength = decompress(inData, tmpOutputDataBuffer);
			byte[] dataBuffer = new byte[decompressedLength];
			for (int i = 0; i < decompressedLength; i++)
			{
				dataBuffer[i] = tmpOutputDataBuffer[i];
			}
			return dataBuffer;
		}
	}
}
