/*
 * Adapters over double-precision dense expressions of the Eigen library that work on raw pointers.
 * Many members either reinterpret one expression, evaluator or storage pointer as another, return
 * a fixed size or stride, or compute a coefficient address as a base pointer plus row and column
 * offsets times strides. Several conversions move the address one byte down, leaving null as null.
 * The range loops move their source one byte up before each per-coefficient call, so a loop
 * feeding SubtractScaledCoeff hands it back the object it started from. Release helpers pass
 * evaluator buffers to _aligned_free, and MakeGivens fills a rotation that RotationCosine and
 * RotationSine later read.
 */
using Eigen;
using Eigen.@internal;

internal unsafe partial class Module1
{
	/// <summary>
	/// Sum functor for double coefficients: both operands are read through their pointers and the
	/// sum is returned by value, so neither operand changes; SumOpRedux is the matching reduction
	/// over a packet.
	/// </summary>
	internal static double SumOpCall(ScalarSumOp* op, double* a, double* b)
	{
		return *a + *b;
	}

	/// <summary>
	/// Only stores dataPtr and vecSize and returns the same map; nothing is allocated or copied, so
	/// the buffer behind dataPtr has to stay alive for as long as the map is used.
	/// </summary>
	internal static VectorMap* InitVectorMap(VectorMap* a, double* dataPtr, int vecSize)
	{
		a->m_data = dataPtr;
		a->m_size = vecSize;
		return a;
	}

	internal static MatrixXd* WrapperMatrix(MatrixWrapper* a)
	{
		return (MatrixXd*)a;
	}

	/// <summary>
	/// The length is stored as the column count; no row count or stride is written here, so those
	/// keep whatever value the map already held.
	/// </summary>
	internal static RowMajorMap* InitRowMajorMap(RowMajorMap* a, double* dataPtr, int vecSize)
	{
		a->m_data = dataPtr;
		a->m_cols = vecSize;
		return a;
	}

	internal static MatrixRef* RefSelf(MatrixRef* a)
	{
		return a;
	}

	/// <summary>
	/// Copies the inner stride into the outer stride, so it has to run after m_innerStride is set,
	/// or the outer stride takes a stale value. The row-block, vector-block, map, row-map,
	/// column-map and segment initializers below make the same copy.
	/// </summary>
	internal static void InitBlockEvaluatorStride(BlockEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static void InitRowBlockEvaluatorStride(RowBlockEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static EvaluatorTraits* TraitsSelf(EvaluatorTraits* a)
	{
		return a;
	}

	internal static void InitVectorBlockEvaluatorStride(VectorBlockEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	/// <summary>
	/// Unlike the copying initializers, the outer stride here is forced to 1 whatever the inner
	/// stride is; InitStridedSegmentEvaluatorStride does the same.
	/// </summary>
	internal static void InitInnerVectorEvaluatorStride(InnerVectorEvaluator* a)
	{
		a->m_outerStride = 1;
	}

	/// <summary>
	/// Blocks are column-major views: moving down a row advances one double, which is why the inner
	/// stride is the constant 1, while moving across a column advances m_outerStride doubles.
	/// </summary>
	internal static int BlockOuterStride(BlockXpr* a)
	{
		return a->m_outerStride;
	}

	internal static int BlockInnerStride(BlockXpr* a)
	{
		return 1;
	}

	internal static int VectorBlockOuterStride(VectorBlockXpr* a)
	{
		return a->m_outerStride;
	}

	internal static int VectorBlockInnerStride(VectorBlockXpr* a)
	{
		return 1;
	}

	/// <summary>
	/// Column-major address: data + row * 1 + col * outerStride. With outerStride 5, coefficient
	/// (2, 3) lies 2 + 15 = 17 doubles past m_data.
	/// </summary>
	internal static double* StridedBlockCoeffRef(StridedBlock* a, int row, int col)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (UnitInnerStride((DenseCoeffsBase*)a) * row + outerStride * col);
	}

	/// <summary>
	/// Here the roles are swapped: the row index is scaled by this view's own m_outerStride and the
	/// column index by the outer stride of the nested matrix. With m_outerStride 1, nested stride 4
	/// and (2, 3), the offset is 2 + 12 = 14.
	/// </summary>
	internal static double* StridedViewCoeffRef(StridedMatrixView* a, int rowId, int colId)
	{
		int innerStride = NestedOuterStride((NestedXprHolder*)a);
		return a->m_data + (a->m_outerStride * rowId + innerStride * colId);
	}

	internal static int BlockInnerIncrement(BlockXpr* a)
	{
		return 1;
	}

	/// <summary>
	/// Constant unit stride shared by StridedBlockCoeffRef, StridedMapCoeffRef, InnerPanelStride,
	/// NestedEvaluatorStride and several packet stores; changing it changes the addressing of all
	/// of them.
	/// </summary>
	internal static int UnitInnerStride(DenseCoeffsBase* a)
	{
		return 1;
	}

	internal static int InnerPanelStride(InnerPanel* a)
	{
		return UnitInnerStride((DenseCoeffsBase*)a);
	}

	/// <summary>
	/// Defers to the outer stride of the matrix held in m_xpr.
	/// </summary>
	internal static int NestedOuterStride(NestedXprHolder* a)
	{
		return MatrixOuterStride(a->m_xpr);
	}

	/// <summary>
	/// Initializes the caller-supplied block b as a view into a starting at (startRow, startCol)
	/// and returns b; no coefficients are copied, so b reads and writes a's storage.
	/// </summary>
	internal static BlockImpl* MakeBlock(DenseMatrix* a, BlockImpl* b, int startRow, int startCol)
	{
		InitBlockEvaluatorData((BlockEvaluatorData*)b, (DenseStorage*)a, startRow, startCol);
		return b;
	}

	internal static VectorBlockImpl* MakeVectorBlock(DenseMatrix* a, VectorBlockImpl* b, int startRow, int startCol)
	{
		InitVectorBlockEvaluatorData((VectorBlockEvaluatorData*)b, (DenseStorage*)a, startRow, startCol);
		return b;
	}

	/// <summary>
	/// Stores the evaluator address itself, reinterpreted as a matrix, in the holder;
	/// EvaluateProductInto later writes its result into exactly this matrix.
	/// </summary>
	internal static MatrixHolder* BindEvaluator(MatrixEvaluator* a, MatrixHolder* b)
	{
		b->m_matrix = (MatrixXd*)a;
		return b;
	}

	/// <summary>
	/// index counts whole complex elements, not doubles, because it is added to the complex-typed
	/// m_data before the store.
	/// </summary>
	internal static void StoreComplexAt(ComplexDestination* a, int index, Packet1cd* val)
	{
		StoreComplexPacket(a->m_data + index, val);
	}

	/// <summary>
	/// Frees the product's temporary buffer but leaves m_temp.m_data pointing at it, so each
	/// evaluator is to be released once. The binary and redux release helpers below keep the same
	/// rule.
	/// </summary>
	internal static void ReleaseProductEvaluator(ProductEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	internal static void ReleaseSumEvaluator(SumEvaluator* a)
	{
		ReleaseOwnedStorage((OwnedStorage*)&a->m_nested);
	}

	internal static void ReleaseBinaryEvaluator(BinaryEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	internal static void ReleaseReplicateEvaluator(ReplicateEvaluator* a)
	{
		ReleaseHeapStorage((HeapStorage*)&a->m_nested);
	}

	/// <summary>
	/// The visitor is released as the sum redux evaluator it is laid over; the max, min and generic
	/// visitors forward the same way.
	/// </summary>
	internal static void ReleaseSumVisitor(SumVisitor* a)
	{
		ReleaseSumRedux((SumReduxEvaluator*)a);
	}

	internal static void ReleaseMaxCoeffVisitor(MaxCoeffVisitor* a)
	{
		ReleaseMaxRedux((MaxReduxEvaluator*)a);
	}

	internal static void ReleaseMinCoeffVisitor(MinCoeffVisitor* a)
	{
		ReleaseMinRedux((MinReduxEvaluator*)a);
	}

	internal static void ReleaseReduxVisitor(ReduxVisitor* a)
	{
		ReleaseGenericRedux((GenericReduxEvaluator*)a);
	}

	internal static void ReleaseNestedEvaluator(NestedEvaluator* a)
	{
		ReleaseOwnedStorage((OwnedStorage*)a);
	}

	internal static void ReleaseSumRedux(SumReduxEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	internal static void ReleaseMaxRedux(MaxReduxEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	internal static void ReleaseMinRedux(MinReduxEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	internal static void ReleaseGenericRedux(GenericReduxEvaluator* a)
	{
		_aligned_free(a->m_temp.m_data);
	}

	/// <summary>
	/// Views consecutive doubles of the vector starting start elements in; the length is set to 2
	/// whatever size is passed, and m_xpr keeps the parent vector. With start 0 the segment covers
	/// both coefficients.
	/// </summary>
	internal static Vector2Segment* InitVector2Segment(Vector2Segment* a, Vector2d* vector, int start, int size)
	{
		a->m_data = (double*)vector + start;
		a->m_xpr = vector;
		a->m_size = 2;
		return a;
	}

	internal static void ReleaseHeapStorage(HeapStorage* a)
	{
		_aligned_free(a->m_data);
	}

	internal static void ReleaseOwnedStorage(OwnedStorage* a)
	{
		_aligned_free(a->m_data);
	}

	internal static Vector3Segment* InitVector3Segment(Vector3Segment* a, Vector3d* vector, int start, int size)
	{
		a->m_data = (double*)vector + start;
		a->m_xpr = vector;
		a->m_size = 3;
		return a;
	}

	/// <summary>
	/// Steps the address one byte down; a null input stays null. The other conversions below that
	/// test for null follow the same pattern.
	/// </summary>
	internal static NestedExprImpl* NestedExprImplOf(NestedExpr* a)
	{
		NestedExprImpl* result;
		if(a != null)
		{
			result = (NestedExprImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static VectorXd* ResultVector(ResultExpr* a)
	{
		return (VectorXd*)a;
	}

	internal static LazyExprImpl* LazyExprImplOf(LazyExpr* a)
	{
		LazyExprImpl* result;
		if(a != null)
		{
			result = (LazyExprImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static MatrixXd* WrapperNestedMatrix(MatrixWrapper* a)
	{
		return (MatrixXd*)a;
	}

	internal static int Vector2SegmentInnerStride(Vector2SegmentXpr* a)
	{
		return 1;
	}

	internal static int Vector2SegmentSize(Vector2SegmentXpr* a)
	{
		return 2;
	}

	internal static Vector2d* ProductResult(Vector2Product* a)
	{
		return (Vector2d*)a;
	}

	/// <summary>
	/// The scalar is copied by value at construction, so later changes to *scalar do not affect
	/// this product, while the matrix is kept by pointer.
	/// </summary>
	internal static ScaledMatrix* InitScaledMatrix(ScaledMatrix* a, double* scalar, MatrixRef* matrix)
	{
		a->m_matrix = matrix;
		a->m_scalar = *scalar;
		return a;
	}

	/// <summary>
	/// The column count is read from the expression base located one byte below the wrapper, found
	/// the same way as in ExprWrapperBase.
	/// </summary>
	internal static int ExprWrapperCols(ExprWrapper* a)
	{
		ExprBase* result;
		if(a != null)
		{
			result = (ExprBase*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result->m_cols;
	}

	internal static int Vector3Size(Vector3Expr* a)
	{
		return 3;
	}

	internal static Vector3d* Vector3Of(Vector3Expr* a)
	{
		return (Vector3d*)a;
	}

	/// <summary>
	/// index is counted in doubles from the start of the array.
	/// </summary>
	internal static double* CoeffAt(CoeffArray* a, int index)
	{
		return (double*)a + index;
	}

	internal static VectorBlockImpl* Vector2SegmentImpl(Vector2SegmentXpr* a)
	{
		return (VectorBlockImpl*)a;
	}

	internal static int TransposeRows(TransposeXpr* a)
	{
		return NestedRows((TransposeBase*)a);
	}

	internal static int TransposeInnerStride(TransposeXpr* a)
	{
		return 1;
	}

	/// <summary>
	/// Start offset is column-major: rows * startCol + startRow. For a 4-row matrix and start (1,
	/// 2) the block data begins 9 doubles past the matrix data; the outer stride comes from the
	/// whole matrix, so one column step in the block skips a full matrix column.
	/// </summary>
	internal static VectorBlockEvaluatorData* InitVectorBlockEvaluatorData(VectorBlockEvaluatorData* a, DenseStorage* xpr, int startRow, int startCol)
	{
		a->m_data = xpr->m_data + (xpr->m_rows * startCol + startRow);
		a->m_xpr = xpr;
		a->m_outerStride = MatrixOuterStride((DenseMatrix*)xpr);
		return a;
	}

	internal static double* ArrayData(FixedArray* a)
	{
		return (double*)a;
	}

	internal static int Vector2InnerStride(Vector2Base* a)
	{
		return 1;
	}

	internal static int Vector2Size(Vector2Base* a)
	{
		return 2;
	}

	/// <summary>
	/// Same computation as InitVectorBlockEvaluatorData, applied to a block instead of a vector
	/// block.
	/// </summary>
	internal static BlockEvaluatorData* InitBlockEvaluatorData(BlockEvaluatorData* a, DenseStorage* xpr, int startRow, int startCol)
	{
		a->m_data = xpr->m_data + (xpr->m_rows * startCol + startRow);
		a->m_xpr = xpr;
		a->m_outerStride = MatrixOuterStride((DenseMatrix*)xpr);
		return a;
	}

	internal static ExprBase* ExprWrapperBase(ExprWrapper* a)
	{
		ExprBase* result;
		if(a != null)
		{
			result = (ExprBase*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static void InitMapEvaluatorStride(MapEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static void InitRowMapEvaluatorStride(RowMapEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static void InitColMapEvaluatorStride(ColMapEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static int FixedSize()
	{
		return 2;
	}

	internal static void InitSegmentEvaluatorStride(SegmentEvaluator* a)
	{
		a->m_outerStride = a->m_innerStride;
	}

	internal static void InitStridedSegmentEvaluatorStride(StridedSegmentEvaluator* a)
	{
		a->m_outerStride = 1;
	}

	/// <summary>
	/// Same column-major formula as StridedBlockCoeffRef; the const variant below returns the
	/// identical address.
	/// </summary>
	internal static double* StridedMapCoeffRef(StridedMap* a, int rowId, int colId)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (UnitInnerStride((DenseCoeffsBase*)a) * rowId + outerStride * colId);
	}

	internal static double* StridedMapConstCoeffRef(StridedMap* a, int rowId, int colId)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (UnitInnerStride((DenseCoeffsBase*)a) * rowId + outerStride * colId);
	}

	internal static double ProductOpCall(ScalarProductOp* a, double* x, double* y)
	{
		return *x * *y;
	}

	/// <summary>
	/// Builds a plane rotation (c, s) for the pair (p, q) so that c * p - s * q equals z and s * p
	/// + c * q equals 0; z, when not null, receives that nonnegative length. Dividing by the larger
	/// of |p| and |q| keeps ratio at most 1 in magnitude, so ratio * ratio + 1 stays at most 2. For
	/// p 3, q 4 the last branch gives ratio 0.75, root 1.25, s -0.8, c 0.6 and z 5.
	/// </summary>
	internal static void MakeGivens(JacobiRotation* a, double* p, double* q, double* z, false_type tag)
	{
		// With q zero no turn is needed: c is the sign of p, taking +1 when p is also zero, so c *
		// p is |p|.
		if(*q == 0)
		{
			double c;
			if(*p < 0)
			{
				c = -1;
			}
			else
			{
				c = 1;
			}
			a->m_c = c;
			a->m_s = 0;
			if(z != null)
			{
				*z = System.Math.Abs(*p);
			}
		}
		else
		{
			double x = *p;
			// With p zero the rotation is a quarter turn: c is 0 and s has the opposite sign to q,
			// so -s * q equals |q|.
			if(x == 0)
			{
				a->m_c = 0;
				double s;
				if(*q < 0)
				{
					s = 1;
				}
				else
				{
					s = -1;
				}
				a->m_s = s;
				if(z != null)
				{
					*z = System.Math.Abs(*q);
				}
			}
			else if(System.Math.Abs(x) > System.Math.Abs(*q))
			{
				// |p| is larger: ratio is q / p and root takes the sign of p, so z = p * root
				// comes out positive. For p -4, q 3: ratio -0.75, root -1.25, c -0.8, s -0.6, z 5.
				double ratio = *q / x;
				double root = System.Math.Sqrt(ratio * ratio + 1);
				if(x < 0)
				{
					root = -root;
				}
				double c = 1 / root;
				a->m_c = c;
				a->m_s = -(c * ratio);
				if(z != null)
				{
					*z = *p * root;
				}
			}
			else
			{
				// |q| is at least |p|, ties included: ratio is p / q and root takes the sign of q,
				// so z = q * root is positive.
				double ratio = x / *q;
				double root = System.Math.Sqrt(ratio * ratio + 1);
				if(*q < 0)
				{
					root = -root;
				}
				double s = -1 / root;
				a->m_s = s;
				a->m_c = -(s * ratio);
				if(z != null)
				{
					*z = *q * root;
				}
			}
		}
	}

	internal static MatrixRefHolder* BindMatrixRef(MatrixRef* a, MatrixRefHolder* b)
	{
		b->m_matrix = a;
		return b;
	}

	/// <summary>
	/// Nullary zero functor: returns 0 for any input.
	/// </summary>
	internal static double ConstantZero(double* x)
	{
		return 0;
	}

	/// <summary>
	/// Squares the value, so 3 and -3 both give 9.
	/// </summary>
	internal static double Square(double* x)
	{
		double value = *x;
		return value * value;
	}

	/// <summary>
	/// The complex conjugate of a real number is the number itself.
	/// </summary>
	internal static double Conjugate(double* x)
	{
		return *x;
	}

	internal static MatrixXprHolder* BindMatrixXpr(MatrixXpr* a, MatrixXprHolder* b)
	{
		b->m_xpr = a;
		return b;
	}

	/// <summary>
	/// other is stepped one byte down to reach the product evaluator; the product is evaluated
	/// straight into the matrix stored in a-&gt;m_matrix, which is also returned, so a has to be
	/// bound first through BindEvaluator.
	/// </summary>
	internal static MatrixXd* EvaluateProductInto(MatrixHolder* a, ProductXpr* other)
	{
		byte* shifted;
		if(other != null)
		{
			shifted = (byte*)other - 1;
		}
		else
		{
			shifted = null;
		}
		MatrixXd* result = a->m_matrix;
		EvaluateProduct(result, (ProductEvaluator*)shifted);
		return result;
	}

	/// <summary>
	/// Assigns the nullary expression into the vector through CallAssignNullary with 0, 0 and
	/// returns the same storage as a Vector2d; ConstructFromBlock and ConstructFromScaled take the
	/// same route for their sources.
	/// </summary>
	internal static Vector2d* ConstructFromNullary(Vector2Base* a, NullaryExpr* other)
	{
		CallAssignNullary((PlainObjectBase*)a, 0, 0, other);
		return (Vector2d*)a;
	}

	internal static void StoreComplexPacket(std.ComplexDouble* to, Packet1cd* from)
	{
		StoreUnalignedComplex((double*)to, (__m128d*)from);
	}

	/// <summary>
	/// index counts doubles, and each store writes one two-double packet starting there.
	/// </summary>
	internal static void StoreDensePacket(DenseDestination* a, int index, __m128d* val)
	{
		StorePacket(a->m_data + index, val);
	}

	internal static void StoreVectorPacket(VectorDestination* a, int index, __m128d* val)
	{
		StorePacket(a->m_data + index, val);
	}

	/// <summary>
	/// Calls AssignCoeffLinear for each index in [start, end); nothing happens when start is not
	/// below end. The source is stepped one byte up before each call, null staying null.
	/// </summary>
	internal static void CopyLinearRange(SourceEvaluator* src, DestinationEvaluator* dst, int start, int end)
	{
		for(int i = start; i < end; i++)
		{
			SourceEvaluator* result;
			if(src != null)
			{
				result = (SourceEvaluator*)((byte*)src + 1);
			}
			else
			{
				result = null;
			}
			AssignCoeffLinear(dst, i, (SourceKernel*)result);
		}
	}

	internal static UnaryOpBase* UnaryOpBaseOf(UnaryOp* a)
	{
		UnaryOpBase* result;
		if(a != null)
		{
			result = (UnaryOpBase*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static BinaryEvaluator* BinaryEvaluatorOf(BinaryOp* a)
	{
		BinaryEvaluator* result;
		if(a != null)
		{
			result = (BinaryEvaluator*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Returns addresses of the evaluator's members, not copies, so writes through them change the
	/// evaluator.
	/// </summary>
	internal static MatrixXd* SumLhsMatrix(SumEvaluator* a)
	{
		return &a->m_lhs;
	}

	internal static Vector2d* SumRhsVector(SumEvaluator* a)
	{
		return &a->m_rhs;
	}

	internal static ScaledMatrix* ScaledMatrixOf(ScaledExprBase* a)
	{
		ScaledMatrix* result;
		if(a != null)
		{
			result = (ScaledMatrix*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static NullaryFunctor* NullaryFunctorOf(NullaryOp* a)
	{
		return (NullaryFunctor*)a;
	}

	internal static int ReplicateRows(ReplicateXpr* a)
	{
		return a->m_rows;
	}

	/// <summary>
	/// Unit stride, so the address is m_data + index.
	/// </summary>
	internal static double* SegmentCoeffRef(SegmentMap* a, int index)
	{
		return a->m_data + SegmentInnerStride((SegmentEvaluator*)a) * index;
	}

	internal static int SegmentInnerStride(SegmentEvaluator* a)
	{
		return 1;
	}

	internal static int ColSegmentSize(ColSegment* a)
	{
		return a->m_size;
	}

	/// <summary>
	/// Address is m_data + innerStride * index; with inner stride 3, index 4 lands 12 doubles past
	/// m_data.
	/// </summary>
	internal static double* StridedSegmentCoeffRef(StridedSegmentMap* a, int index)
	{
		return a->m_data + StridedSegmentStride((StridedSegmentEvaluator*)a) * index;
	}

	internal static int StridedSegmentStride(StridedSegmentEvaluator* a)
	{
		return a->m_innerStride;
	}

	internal static TransposedImpl* TransposedImplOf(Transposed* a)
	{
		return (TransposedImpl*)a;
	}

	internal static Vector2d* ProductResultBase(Vector2Product* a)
	{
		return (Vector2d*)a;
	}

	internal static double RotationSine(JacobiRotation* a)
	{
		return a->m_s;
	}

	internal static double RotationCosine(JacobiRotation* a)
	{
		return a->m_c;
	}

	internal static SourceEvaluator* SourceEvaluatorOf(SourceXpr* a)
	{
		SourceEvaluator* result;
		if(a != null)
		{
			result = (SourceEvaluator*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static double* DataPointer(DenseData* a)
	{
		return a->m_data;
	}

	internal static int SegmentXprInnerStride(SegmentXpr* a)
	{
		return SegmentInnerStride((SegmentEvaluator*)a);
	}

	internal static ExprLhsEvaluator* ExprLhs(ExprBase* a)
	{
		return &a->m_lhs;
	}

	internal static ExprFunctor* ExprFunctorOf(ExprBase* a)
	{
		return &a->m_functor;
	}

	/// <summary>
	/// Writes one packet of two doubles at to without requiring 16-byte alignment; every
	/// double-packet store helper here goes through this call.
	/// </summary>
	internal static void StorePacket(double* to, __m128d* from)
	{
		StoreUnaligned(to, from);
	}

	internal static void StoreStridedPacket(StridedBlock* a, int index, __m128d* val)
	{
		StorePacket(a->m_data + UnitInnerStride((DenseCoeffsBase*)a) * index, val);
	}

	internal static int ExprAlignment(ExprBase* m)
	{
		return 0;
	}

	internal static double SumOpRedux(ScalarSumOp* op, __m128d* packet)
	{
		return PacketSum(packet);
	}

	/// <summary>
	/// Runs the replicate assignment into a and returns a itself.
	/// </summary>
	internal static ReplicateAssignment* AssignReplicate(ReplicateAssignment* a, ReplicateEvaluator* _rhs)
	{
		RunReplicateAssignment(a, _rhs);
		return a;
	}

	internal static int CwiseProductCols(CwiseProduct* a)
	{
		CwiseProductImpl* result;
		if(a != null)
		{
			result = (CwiseProductImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result->m_cols;
	}

	internal static SelfExpr* SelfExprOf(SelfExpr* a)
	{
		return a;
	}

	/// <summary>
	/// Row-major address: data + cols * row + col. With 3 columns, (1, 2) is 5 doubles past m_data.
	/// </summary>
	internal static double* RowMajorCoeffRef(RowMajorMap* a, int rowId, int colId)
	{
		return a->m_data + (MatrixCols((MatrixXd*)a) * rowId + colId);
	}

	internal static ColumnSource* ColumnSourceOf(ColumnXpr* a)
	{
		ColumnSource* result;
		if(a != null)
		{
			result = (ColumnSource*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	/// <summary>
	/// Clears the pointer and size without freeing anything; whatever buffer was referenced before
	/// is no longer reachable through this evaluator.
	/// </summary>
	internal static NestedEvaluator* ResetNestedEvaluator(NestedEvaluator* a)
	{
		a->m_data = null;
		a->m_size = 0;
		return a;
	}

	/// <summary>
	/// Computes dst = lhs * rhs for a two-column left side and a two-element right side: row i gets
	/// lhs(i,0) * rhs[0] + lhs(i,1) * rhs[1]. With row (1, 2) and rhs (3, 4) the entry is 3 + 8 =
	/// 11. The loop runs dst-&gt;m_rows times, so dst must already have lhs's row count.
	/// </summary>
	internal static void MultiplyMatrixVector(VectorXd* dst, BinaryEvaluator* src)
	{
		int rows = dst->m_rows;
		for(int i = 0; i < rows; i++)
		{
			double* rhs = (double*)src->m_rhs;
			LhsEvaluator* lhs = &src->m_lhs;
			double first = *LhsCoeff((LhsCoeffAccess*)lhs, i, 0) * rhs[0];
			double* second = LhsCoeff((LhsCoeffAccess*)lhs, i, 1);
			double value = rhs[1] * *second + first;
			*VectorCoeffRef((VectorXdStorage*)dst, i, 0) = value;
		}
	}

	/// <summary>
	/// Column-major: rows * col + row, so for a vector with col 0 this is m_data + row.
	/// </summary>
	internal static double* VectorCoeffRef(VectorXdStorage* a, int row, int col)
	{
		return a->m_data + (VectorRows((VectorXd*)a) * col + row);
	}

	internal static int VectorRows(VectorXd* a)
	{
		return a->m_rows;
	}

	internal static CwiseProductImpl* CwiseProductImplOf(CwiseProduct* a)
	{
		CwiseProductImpl* result;
		if(a != null)
		{
			result = (CwiseProductImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static CwiseSourceImpl* CwiseSourceImplOf(CwiseSource* a)
	{
		return (CwiseSourceImpl*)a;
	}

	internal static int ResultRows(ResultXpr* a)
	{
		return VectorRows((VectorXd*)a);
	}

	internal static int ResultCols(ResultXpr* a)
	{
		return 1;
	}

	internal static int InnerVectorIncrement(InnerVectorXpr* a)
	{
		return VectorBlockEvaluatorIncrement((VectorBlockEvaluator*)a);
	}

	internal static int ResultInnerStride(ResultXpr* a)
	{
		return 1;
	}

	internal static int MatrixCols(MatrixXd* a)
	{
		return a->m_cols;
	}

	internal static int VectorBlockEvaluatorIncrement(VectorBlockEvaluator* a)
	{
		return 1;
	}

	/// <summary>
	/// Same column-major formula as StridedBlockCoeffRef with the row step taken from
	/// BlockEvaluatorIncrement, which is 1; RowBlockMapCoeffRef and MapBlockCoeffRef compute it the
	/// same way.
	/// </summary>
	internal static double* BlockMapCoeffRef(BlockMap* a, int row, int col)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (BlockEvaluatorIncrement((BlockEvaluator*)a) * row + outerStride * col);
	}

	internal static double* RowBlockMapCoeffRef(RowBlockMap* a, int row, int col)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (RowBlockEvaluatorIncrement((RowBlockEvaluator*)a) * row + outerStride * col);
	}

	internal static int BlockEvaluatorIncrement(BlockEvaluator* a)
	{
		return 1;
	}

	internal static int RowBlockEvaluatorIncrement(RowBlockEvaluator* a)
	{
		return 1;
	}

	/// <summary>
	/// Packet address is outerStride * col + row, both strides taken from the vector-block view of
	/// a.
	/// </summary>
	internal static void StoreBlockPacket(BlockDestination* a, int row, int col, __m128d* val)
	{
		int rowOffset = VectorBlockInnerStride((VectorBlockXpr*)a) * row;
		StorePacket(a->m_data + (VectorBlockOuterStride((VectorBlockXpr*)a) * col + rowOffset), val);
	}

	/// <summary>
	/// For each index in [start, end) the source is stepped one byte up and SubtractScaledCoeff
	/// steps it one byte down again, so the kernel reads the NestedExprImpl address it was given;
	/// nothing runs when start is not below end.
	/// </summary>
	internal static void SubtractScaledRange(NestedExprImpl* src, SubtractKernel* dst, int start, int end)
	{
		for(int i = start; i < end; i++)
		{
			NestedExprImpl* result;
			if(src != null)
			{
				result = (NestedExprImpl*)((byte*)src + 1);
			}
			else
			{
				result = null;
			}
			SubtractScaledCoeff(dst, i, (ScaledSourceXpr*)result);
		}
	}

	/// <summary>
	/// Unlike the other range loops, the source is passed unshifted.
	/// </summary>
	internal static void AssignNullaryRange(CwiseSourceImpl* src, NullaryKernel* dst, int start, int end)
	{
		for(int i = start; i < end; i++)
		{
			AssignNullaryCoeff(dst, i, (NullarySource*)src);
		}
	}

	/// <summary>
	/// target sits at destination data + innerStride * index while value is read at source data +
	/// index, so only the destination is strided. With inner stride 2, index 3, target 10, scalar 2
	/// and value 3, the coefficient 6 doubles in becomes 4.
	/// </summary>
	internal static void SubtractScaledStridedCoeff(StridedSubtractKernel* a, int index, StridedScaledSourceXpr* other)
	{
		byte* shifted;
		if(other != null)
		{
			shifted = (byte*)other - 1;
		}
		else
		{
			shifted = null;
		}
		StridedDestination* destination = a->m_destination;
		double* target = destination->m_data + InnerVectorStride((InnerVectorEvaluator*)destination) * index;
		StridedScaledSource* source = (StridedScaledSource*)shifted;
		double* value = source->m_data + index;
		*target = *target - source->m_scalar * *value;
	}

	/// <summary>
	/// Same loop shape as CopyLinearRange: the column source is stepped one byte up before each
	/// AssignColumnCoeff.
	/// </summary>
	internal static void CopyColumnRange(ColumnSource* src, ColumnKernel* dst, int start, int end)
	{
		for(int i = start; i < end; i++)
		{
			ColumnSource* result;
			if(src != null)
			{
				result = (ColumnSource*)((byte*)src + 1);
			}
			else
			{
				result = null;
			}
			AssignColumnCoeff(dst, i, (ColumnKernelSource*)result);
		}
	}

	internal static Vector2d* ConstructFromBlock(Vector2Base* a, BlockExpr* other)
	{
		CallAssignBlock((PlainObjectBase*)a, 0, 0, other);
		return (Vector2d*)a;
	}

	internal static CwiseUnaryImpl* CwiseUnaryImplOf(CwiseUnaryXpr* a)
	{
		CwiseUnaryImpl* result;
		if(a != null)
		{
			result = (CwiseUnaryImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static int ScaledInnerStride(ScaledExprBase* a)
	{
		return 1;
	}

	internal static int ScaledSize(ScaledExprBase* a)
	{
		return 2;
	}

	internal static NestedExprImpl* NestedExprBaseOf(NestedExpr* a)
	{
		NestedExprImpl* result;
		if(a != null)
		{
			result = (NestedExprImpl*)((byte*)a - 1);
		}
		else
		{
			result = null;
		}
		return result;
	}

	internal static CwiseLhsEvaluator* CwiseProductLhs(CwiseProductImpl* a)
	{
		return &a->m_lhs;
	}

	internal static CwiseFunctor* CwiseProductFunctor(CwiseProductImpl* a)
	{
		return &a->m_functor;
	}

	internal static ReplicateImpl* ReplicateImplOf(ReplicateXpr* a)
	{
		return (ReplicateImpl*)a;
	}

	internal static int InnerVectorStride(InnerVectorEvaluator* a)
	{
		return a->m_innerStride;
	}

	internal static int NestedEvaluatorStride(NestedEvaluatorHolder* a)
	{
		return UnitInnerStride((DenseCoeffsBase*)&a->m_evaluator);
	}

	internal static double* MapBlockCoeffRef(MapBlock* a, int row, int col)
	{
		int outerStride = a->m_outerStride;
		return a->m_data + (MapEvaluatorIncrement((MapEvaluator*)a) * row + outerStride * col);
	}

	/// <summary>
	/// Address is outerStride * col + row; with outer stride 4, (1, 2) is 9 doubles past m_data.
	/// </summary>
	internal static double* InnerStridedCoeffRef(InnerStridedMap* a, int rowId, int colId)
	{
		int rowOffset = InnerStridedMapIncrement((InnerStridedMapBase*)a) * rowId;
		return a->m_data + (InnerStridedMapStride((InnerStridedMapBase*)a) * colId + rowOffset);
	}

	/// <summary>
	/// The row index uses m_outerStride and the column index the inner stride from
	/// InnerVectorStride.
	/// </summary>
	internal static double* StridedDestinationCoeffRef(StridedDestination* a, int row, int col)
	{
		int innerStride = InnerVectorStride((InnerVectorEvaluator*)a);
		return a->m_data + (a->m_outerStride * row + innerStride * col);
	}

	internal static int MapEvaluatorIncrement(MapEvaluator* a)
	{
		return 1;
	}

	internal static int InnerStridedMapStride(InnerStridedMapBase* a)
	{
		return a->m_outerStride;
	}

	internal static int InnerStridedMapIncrement(InnerStridedMapBase* a)
	{
		return 1;
	}

	internal static int MapXprIncrement(MapXpr* a)
	{
		return MapEvaluatorIncrement((MapEvaluator*)a);
	}

	internal static int ColumnMapStride(ColumnMap* a)
	{
		return a->m_outerStride;
	}

	internal static int ColumnMapIncrement(ColumnMap* a)
	{
		return 1;
	}

	/// <summary>
	/// other is stepped one byte down to reach the operand. With data (6, 9) and divisor 3 the
	/// vector becomes (2, 3); a zero divisor yields infinities or NaN under IEEE arithmetic.
	/// </summary>
	internal static Vector2d* ConstructFromQuotient(Vector2Base* a, QuotientXpr* other)
	{
		byte* shifted;
		if(other != null)
		{
			shifted = (byte*)other - 1;
		}
		else
		{
			shifted = null;
		}
		double* coeffs = (double*)a;
		// Both elements share one operand, and so one divisor.
		QuotientOperand* operand = (QuotientOperand*)shifted;
		coeffs[0] = *operand->m_data / operand->m_divisor;
		coeffs[1] = *(operand->m_data + 1) / operand->m_divisor;
		return (Vector2d*)a;
	}

	internal static Vector2d* ConstructFromScaled(Vector2Base* a, ScaledVectorXpr* other)
	{
		CallAssignScaled((PlainObjectBase*)a, 0, 0, other);
		return (Vector2d*)a;
	}

	internal static void StoreNestedPacket(NestedDestination* a, int index, __m128d* val)
	{
		StorePacket(a->m_data + UnitInnerStride((DenseCoeffsBase*)&a->m_evaluator) * index, val);
	}

	/// <summary>
	/// Computes target[index] -= scalar * value[index]. Example target 10, scalar 2, value 3 leaves
	/// 4. The data and the scalar both come from the source one byte below other.
	/// </summary>
	internal static void SubtractScaledCoeff(SubtractKernel* a, int index, ScaledSourceXpr* other)
	{
		byte* shifted;
		if(other != null)
		{
			shifted = (byte*)other - 1;
		}
		else
		{
			shifted = null;
		}
		SubtractDestination* destination = a->m_destination;
		// The destination steps by the vector-block increment of 1, so target and value both sit
		// index doubles from their data pointers.
		double* target = destination->m_data + VectorBlockEvaluatorIncrement((VectorBlockEvaluator*)destination) * index;
		ScaledSource* source = (ScaledSource*)shifted;
		double* value = source->m_data + index;
		*target = *target - source->m_scalar * *value;
	}

	/// <summary>
	/// The packet lands at m_data + index, since the increment is 1.
	/// </summary>
	internal static void StoreSubtractPacket(SubtractDestination* a, int index, __m128d* val)
	{
		StorePacket(a->m_data + VectorBlockEvaluatorIncrement((VectorBlockEvaluator*)a) * index, val);
	}
}
