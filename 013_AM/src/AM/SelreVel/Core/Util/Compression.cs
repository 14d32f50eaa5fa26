/*
 * Decompresses one bit stream into at most 65536 bytes. uncompressedData binds the input to a
 * BSTREAM, and decode_stream reads a header. Each byte lane of the output is then zero-filled,
 * filled with one byte, copied raw or tree-decoded, and 4-byte elements can then be
 * post-processed. The tree, alphabet, stack and settings live in fields and are rebuilt by each
 * call, so calls on one instance must not overlap.
 */
namespace AM.SelreVel.Core.Util
{
	internal class Compression
	{
		/// <summary>
		/// Read cursor: cp indexes the current byte, bpos counts bits consumed and its low three
		/// bits give the position within xmap[cp], reading the most significant bit first.
		/// </summary>
		private class BSTREAM
		{
			public int cp;

			public int size;

			public int bpos;

			public byte[] xmap;
		}

		private const int _LEFT = 0;

		private const int _RIGHT = 1;

		private int chcount;

		private const int LEAF_SINGLE = 1;

		private const int LEAF_SPAN = 2;

		private const int JOIN_LEAVES = 3;

		private int stackix;

		private int upix;

		private int[] ustack;

		private int rootix;

		/// <summary>
		/// Tree nodes, with children indexed by the bit read. Values below 512 are node indices.
		/// Values of 512 or more are leaves whose low byte is the output byte and whose high part
		/// carries a repeat count.
		/// </summary>
		private int[][] lrtab = new int[512][];

		/// <summary>
		/// Byte values present in the current lane, in ascending order; tree leaves store an index
		/// into it.
		/// </summary>
		private int[] chlookup = new int[256];

		/// <summary>
		/// Byte counts chosen by a 3-bit code for runs in decode_bitmap.
		/// </summary>
		private int[] BSTREAMansize = new int[8]
		{
			3,
			4,
			5,
			6,
			7,
			8,
			12,
			16
		};

		/// <summary>
		/// Multipliers indexed [exponent][scaling-1]: powers of 2, 5 and 10 raised to exponent+1.
		/// For example, exponent 2 with scaling 3 gives 1000.
		/// </summary>
		private int[][] scm;

		private const int MAX_DECOMPRESS_LEN = 65536;

		private byte[] tmpOutputDataBuffer;

		/// <summary>
		/// Settings read by decode_reconstruct and applied by rebuild4.
		/// </summary>
		private int deltas;

		private int delta_fwd;

		private int dbased;

		private int hex80bias;

		private int issigned;

		private int scaling;

		private int exponent;

		private int delta_base;

		private int scalar;

		public Compression()
		{
			scm = new int[8][]
			{
				new int[3]
				{
					2,
					5,
					10
				},
				new int[3]
				{
					4,
					25,
					100
				},
				new int[3]
				{
					8,
					125,
					1000
				},
				new int[3]
				{
					16,
					625,
					10000
				},
				new int[3]
				{
					32,
					3125,
					100000
				},
				new int[3]
				{
					64,
					15625,
					1000000
				},
				new int[3]
				{
					128,
					78125,
					10000000
				},
				new int[3]
				{
					256,
					390625,
					100000000
				}
			};
			for (int i = 0; i < 512; i++)
			{
				lrtab[i] = new int[2];
			}
			tmpOutputDataBuffer = new byte[65536];
		}

		private void bind_bstream(BSTREAM b, byte[] buf)
		{
			b.size = buf.Length * 8;
			b.xmap = buf;
			b.bpos = 0;
			b.cp = 0;
		}

		/// <summary>
		/// Writes ch into n slots from phase, stepping by np, which fills one lane of interleaved
		/// elements.
		/// </summary>
		private void fill_phase(byte[] d, int n, int phase, int np, int ch)
		{
			for (int idx = n; idx-- != 0; phase += np)
			{
				d[phase] = (byte)ch;
			}
		}

		/// <summary>
		/// Reads whole bytes at cp, so callers byte-align first; bpos then advances by n*8 to stay
		/// in step.
		/// </summary>
		private void get_bytes(BSTREAM b, byte[] d, int n, int phase, int np)
		{
			for (int i = n; i-- != 0; phase += np)
			{
				d[phase] = b.xmap[b.cp++];
			}
			b.bpos += n << 3;
		}

		/// <summary>
		/// Example: bpos 13 becomes 16 and cp moves on one. An aligned stream is left alone because
		/// cp already points at the next unread byte.
		/// </summary>
		private void byte_align_stream(BSTREAM b)
		{
			if ((b.bpos & 7) != 0)
			{
				b.bpos = (b.bpos + 8 & -8);
				b.cp++;
			}
		}

		private int xgetabit(BSTREAM b)
		{
			int bpos = b.bpos++ & 7;
			byte mask = b.xmap[b.cp];
			if (bpos == 7)
			{
				b.cp++;
			}
			if ((mask & (128 >> bpos)) != 0)
			{
				return 1;
			}
			return 0;
		}

		/// <summary>
		/// Reads count bits as a big-endian unsigned value, so bits 1,0,1 give 5 and a count of 0
		/// gives 0.
		/// </summary>
		private int wget_bits(BSTREAM b, int count)
		{
			int res = 0;
			while (count-- != 0)
			{
				res <<= 1;
				byte mask = b.xmap[b.cp];
				int bpos;
				if ((bpos = b.bpos++ & 7) == 7)
				{
					b.cp++;
				}
				if ((mask & (128 >> bpos)) != 0)
				{
					res++;
				}
			}
			return res;
		}

		private int xget_bits(BSTREAM b, int count)
		{
			return wget_bits(b, count);
		}

		/// <summary>
		/// An empty stack yields 0 instead of failing.
		/// </summary>
		private int pop()
		{
			if (stackix == 0)
			{
				return 0;
			}
			return ustack[--stackix];
		}

		private void push(int el)
		{
			ustack[stackix++] = el;
		}

		/// <summary>
		/// Rebuilds the tree from a postfix list read after a bias bit and two 3-bit widths (1 to
		/// 8). Leaves are pushed, and each join pops right then left into a new lrtab node whose
		/// index is pushed. A join that finds one entry left ends the list, and the last node built
		/// is the root.
		/// </summary>
		private void decode_tree(BSTREAM b)
		{
			int lbias = xgetabit(b);
			int lbits = xget_bits(b, 3) + 1;
			int rbits = xget_bits(b, 3) + 1;
			stackix = 0;
			upix = 0;
			while (true)
			{
				int opcode;
				// Code 0 picks the leaf kind lbias favours (single if 1, run if 0), code 10 picks
				// the other and code 11 is a join.
				if (xgetabit(b) == 0)
				{
					opcode = ((lbias != 0) ? 1 : 2);
				}
				else if (xgetabit(b) == 0)
				{
					opcode = ((lbias != 0) ? 2 : 1);
				}
				else
				{
					opcode = 3;
				}
				if (opcode == 2)
				{
					// Run leaf: the high part is the lbits count plus 3. A count field of 0 makes
					// the byte appear 4 times in total.
					int ch2 = xget_bits(b, lbits) + 3 << 8;
					ch2 += chlookup[xget_bits(b, rbits)];
					push(ch2);
				}
				else if (opcode == 1)
				{
					// Single leaf: the high part is 2, which decode_data treats as no repeat.
					int ch2 = 512 + chlookup[xget_bits(b, rbits)];
					push(ch2);
				}
				else
				{
					if (stackix == 1)
					{
						// With no node built, the lone leaf goes on the 1 branch of node 0 so the
						// root is still a node.
						if (upix == 0)
						{
							lrtab[upix][1] = pop();
							lrtab[upix++][0] = -1;
						}
						rootix = upix - 1;
						break;
					}
					lrtab[upix][1] = pop();
					lrtab[upix][0] = pop();
					push(upix++);
				}
			}
		}

		private void map_literal(int byte_offset, int bits)
		{
			int mask = 128;
			for (int bit = 0; bit < 8; bit++)
			{
				if ((bits & mask) != 0)
				{
					chlookup[chcount++] = bit + 8 * byte_offset;
				}
				mask >>= 1;
			}
		}

		private void map_ones(int byte_offset, int nbytes)
		{
			for (int byte_idx = 0; byte_idx < nbytes; byte_idx++)
			{
				for (int bit = 0; bit < 8; bit++)
				{
					chlookup[chcount++] = bit + 8 * (byte_idx + byte_offset);
				}
			}
		}

		/// <summary>
		/// Fills chlookup from a 256-bit presence map in which bit 7 of byte i stands for value
		/// 8*i. A first bit of 0 sends all 32 bytes. Code 10 sends literal bytes, zero or all-one
		/// bytes, and runs of either. Code 11 sends one or two literal bytes at offset 0, 15 or a
		/// 5-bit offset.
		/// </summary>
		private void decode_bitmap(BSTREAM b)
		{
			chcount = 0;
			if (xgetabit(b) != 0)
			{
				if (xgetabit(b) == 0)
				{
					int idx = 0;
					while (idx < 32)
					{
						if (xgetabit(b) == 0)
						{
							int ch = xget_bits(b, 8);
							map_literal(idx++, ch);
							continue;
						}
						if (xgetabit(b) == 0)
						{
							if (xgetabit(b) != 0)
							{
								map_ones(idx, 1);
							}
							idx++;
							continue;
						}
						int lbias = xgetabit(b);
						int bits = xget_bits(b, 3);
						if (lbias != 0)
						{
							map_ones(idx, BSTREAMansize[bits]);
						}
						idx += BSTREAMansize[bits];
					}
				}
				else
				{
					int nbytes;
					int start;
					if (xgetabit(b) == 0)
					{
						nbytes = 1;
						start = 0;
					}
					else if (xgetabit(b) == 0)
					{
						nbytes = 2;
						start = 15;
					}
					else
					{
						nbytes = 1;
						start = xget_bits(b, 5);
					}
					for (int idx = 0; idx < nbytes; idx++)
					{
						int ch = xget_bits(b, 8);
						map_literal(start + idx, ch);
					}
				}
			}
			else
			{
				for (int idx = 0; idx < 32; idx++)
				{
					int ch = xget_bits(b, 8);
					map_literal(idx, ch);
				}
			}
		}

		/// <summary>
		/// For each slot it walks lrtab from the root one bit at a time until it reaches a leaf.
		/// rdcount repeats a run leaf's byte into the following slots without reading more bits,
		/// and a null buf consumes bits without storing them.
		/// </summary>
		private void decode_data(BSTREAM b, byte[] buf, int n, int ph, int phc)
		{
			int idx = 0;
			int rdcount = 0;
			int i = ph;
			for (int cnt = n; cnt-- != 0; i += phc)
			{
				if (rdcount-- == 0)
				{
					idx = rootix;
					do
					{
						int mask = xgetabit(b);
						idx = lrtab[idx][mask];
					} while (idx < 512);
					// Example: high part 2 gives 0, so the next slot decodes afresh; high part 5
					// writes the byte here and in the next 5 slots.
					rdcount = ((idx >> 8 == 2) ? 0 : (idx >> 8));
				}
				if (buf != null)
				{
					buf[i] = (byte)idx;
				}
			}
		}

		/// <summary>
		/// 00 fills the lane with zeros, 01 with one 8-bit byte, 11 decodes it with a fresh bitmap
		/// and tree, and 10 copies it raw from the next byte boundary.
		/// </summary>
		private void decode_phase(BSTREAM b, byte[] obuf, int n, int phase, int np)
		{
			if (xgetabit(b) == 0)
			{
				if (xgetabit(b) == 0)
				{
					fill_phase(obuf, n, phase, np, 0);
				}
				else
				{
					int ch = xget_bits(b, 8);
					fill_phase(obuf, n, phase, np, ch);
				}
				return;
			}
			int lbias = xgetabit(b);
			if (lbias != 0)
			{
				decode_bitmap(b);
				decode_tree(b);
				decode_data(b, obuf, n, phase, np);
				return;
			}
			byte_align_stream(b);
			get_bytes(b, obuf, n, phase, np);
		}

		/// <summary>
		/// Reads a sign bit, a 0x80-bias bit and a 2-bit scaling choice with a 3-bit exponent. Then
		/// it reads either running deltas with a direction bit and an np*8-bit base, or an optional
		/// fixed base.
		/// </summary>
		private void decode_reconstruct(BSTREAM b, int np)
		{
			issigned = xgetabit(b);
			hex80bias = xgetabit(b);
			scaling = xget_bits(b, 2);
			if (scaling != 0)
			{
				exponent = xget_bits(b, 3);
				scalar = scm[exponent][scaling - 1];
			}
			dbased = 0;
			int lbias = deltas = xgetabit(b);
			if (lbias != 0)
			{
				delta_fwd = xgetabit(b);
				delta_base = xget_bits(b, np * 8);
				return;
			}
			dbased = (lbias = xgetabit(b));
			if (lbias != 0)
			{
				delta_base = xget_bits(b, np * 8);
			}
		}

		/// <summary>
		/// Steps run in order: subtract 128, multiply by scalar, then add deltas or the base.
		/// Example: delta_fwd set, base 100 and values 5 and 3 give 105 and 108.
		/// </summary>
		private void rebuild4(byte[] vector, int n)
		{
			if (hex80bias != 0)
			{
				for (int k = 0; k < n; k++)
				{
					int val_ = BytePacker.unpack4ByteNum(vector, k * 4);
					val_ -= 128;
					BytePacker.pack4ByteNum(vector, k * 4, val_);
				}
			}
			if (scaling != 0)
			{
				for (int k = 0; k < n; k++)
				{
					int val_ = BytePacker.unpack4ByteNum(vector, k * 4);
					val_ *= scalar;
					BytePacker.pack4ByteNum(vector, k * 4, val_);
				}
			}
			if (deltas != 0)
			{
				int delta_base = this.delta_base;
				for (int k = 0; k < n; k++)
				{
					int val_ = BytePacker.unpack4ByteNum(vector, k * 4);
					int val1_ = (delta_fwd != 0) ? (delta_base + val_) : (delta_base - val_);
					val_ = val1_;
					delta_base = val1_;
					BytePacker.pack4ByteNum(vector, k * 4, val_);
				}
			}
			else if (dbased != 0)
			{
				for (int k = 0; k < n; k++)
				{
					int val_ = BytePacker.unpack4ByteNum(vector, k * 4);
					val_ += delta_base;
					BytePacker.pack4ByteNum(vector, k * 4, val_);
				}
			}
		}

		/// <summary>
		/// Only 4-byte elements (np 4) are rebuilt.
		/// </summary>
		private void reconstruct_stream(byte[] vector, int n, int elsize)
		{
			switch (elsize)
			{
			case 4:
				rebuild4(vector, n);
				break;
			}
		}

		/// <summary>
		/// Output is init elements of np bytes, with lane p holding byte p of each element. For
		/// example, np 2 and init 3 give 6 bytes. An 8- or 16-bit count lets a stream claim up to
		/// 262144 bytes, and one that exceeds obuf returns 0 undecoded.
		/// </summary>
		private int decode_stream(BSTREAM b, byte[] obuf)
		{
			int bs4 = xgetabit(b);
			int recon = xgetabit(b);
			int np = xget_bits(b, 2) + 1;
			int init = xget_bits(b, (bs4 != 0) ? 8 : 16) + 1;
			if (init * np > obuf.Length)
			{
				return 0;
			}
			if (recon != 0)
			{
				decode_reconstruct(b, np);
			}
			for (int phase = 0; phase < np; phase++)
			{
				decode_phase(b, obuf, init, phase, np);
			}
			if (obuf != null && recon != 0)
			{
				reconstruct_stream(obuf, init, np);
			}
			return init * np;
		}

		private int decompress(byte[] s, byte[] o)
		{
			ustack = new int[32];
			BSTREAM tmpBStream = new BSTREAM();
			bind_bstream(tmpBStream, s);
			return decode_stream(tmpBStream, o);
		}

		/// <summary>
		/// Copies the decoded prefix out of the shared buffer, so later calls cannot alter the
		/// result; a rejected stream gives an empty array.
		/// </summary>
		public byte[] uncompressedData(byte[] inData)
		{
			int Num_Compressed_Bytes = decompress(inData, tmpOutputDataBuffer);
			byte[] outData = new byte[Num_Compressed_Bytes];
			for (int i = 0; i < Num_Compressed_Bytes; i++)
			{
				outData[i] = tmpOutputDataBuffer[i];
			}
			return outData;
		}
	}
}
