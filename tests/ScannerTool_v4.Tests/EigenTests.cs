/*
 * Checks Module1's Eigen-shaped kernels on hand-built structs over stack buffers. The kernels
 * cover Givens rotations, coefficient addressing by strides, building blocks, segments and maps,
 * matrix products, two-vectors built from expressions, assignment over index ranges, packet
 * stores, scalar functors and the release of aligned temporaries. Each test sets only the fields a
 * kernel reads. It then compares returned pointer offsets or written doubles with values worked
 * out by hand. Where a kernel takes an expression through a one-byte view, the test passes the
 * struct's address plus one byte.
 */
using Eigen;
using Eigen.@internal;
using Xunit;

public unsafe class EigenTests
{
	/// <summary>
	/// Each case satisfies s·p + c·q = 0 and c·p − s·q = r, with r = √(p² + q²). For (4, 3): −0.6·4
	/// + 0.8·3 = 0 and 0.8·4 + 0.6·3 = 5. The cases cover |p| &gt; |q|, |q| &gt; |p|, q = 0, p = 0
	/// and both zero, with mixed signs.
	/// </summary>
	[Fact]
	public void MakeGivensZeroesQInEachBranch()
	{
		// p, q, then the expected c, s and r.
		double[][] cases =
		{
			new double[] { 4, 3, 0.8, -0.6, 5 }, new double[] { -4, 3, -0.8, -0.6, 5 },
			new double[] { 3, 4, 0.6, -0.8, 5 }, new double[] { 3, -4, 0.6, 0.8, 5 },
			new double[] { -2, 0, -1, 0, 2 }, new double[] { 0, 0, 1, 0, 0 },
			new double[] { 0, -3, 0, 1, 3 }, new double[] { 0, 3, 0, -1, 3 },
		};
		foreach(double[] k in cases)
		{
			JacobiRotation rot;
			// r starts as NaN, so a passing check on r proves MakeGivens wrote it.
			double p = k[0], q = k[1], r = double.NaN;
			Module1.MakeGivens(&rot, &p, &q, &r, default(false_type));
			// The third argument is a precision: both values are rounded to 12 decimal places
			// before they are compared.
			Assert.Equal(k[2], Module1.RotationCosine(&rot), 12);
			Assert.Equal(k[3], Module1.RotationSine(&rot), 12);
			Assert.Equal(k[4], r, 12);
			// With a null r pointer nothing is asserted: the call only has to return without
			// faulting.
			Module1.MakeGivens(&rot, &p, &q, null, default(false_type));
		}
	}

	[Fact]
	public void CoeffRefsStepByTheirStrides()
	{
		// Each expected value is an offset in doubles from d, found by subtracting d from the
		// returned pointer. Some offsets lie past d's eight doubles, and the test only subtracts
		// them.
		double* d = stackalloc double[8];
		DenseMatrix nested = new DenseMatrix { m_rows = 4 };
		StridedBlock sb = new StridedBlock { m_data = d, m_outerStride = 5 };
		StridedMatrixView view = new StridedMatrixView { m_xpr = &nested, m_data = d, m_outerStride = 3 };
		RowMajorMap rowMajor = new RowMajorMap { m_data = d, m_rows = 3, m_cols = 4 };
		VectorXdStorage vector = new VectorXdStorage { m_data = d, m_rows = 6 };
		StridedMap sm = new StridedMap { m_data = d, m_outerStride = 5 };
		BlockMap bm = new BlockMap { m_data = d, m_outerStride = 5 };
		RowBlockMap rbm = new RowBlockMap { m_data = d, m_outerStride = 5 };
		MapBlock mb = new MapBlock { m_data = d, m_outerStride = 5 };
		InnerStridedMap ism = new InnerStridedMap { m_outerStride = 5, m_data = d };
		StridedDestination sd = new StridedDestination { m_data = d, m_innerStride = 2, m_outerStride = 3 };
		SegmentMap seg = new SegmentMap { m_data = d };
		StridedSegmentMap sseg = new StridedSegmentMap { m_data = d, m_innerStride = 3 };
		// Row plus column times the outer stride: 2 + 3·5 = 17.
		Assert.Equal(17, Module1.StridedBlockCoeffRef(&sb, 2, 3) - d);
		// Rows step by the view's own m_outerStride (3) and columns by the nested matrix's m_rows
		// (4): 2·3 + 1·4 = 10.
		Assert.Equal(3 * 2 + 4 * 1, Module1.StridedViewCoeffRef(&view, 2, 1) - d);
		// Row-major: row times m_cols plus column, so 2·4 + 1 = 9. m_rows does not enter.
		Assert.Equal(9, Module1.RowMajorCoeffRef(&rowMajor, 2, 1) - d);
		// The vector's m_rows is its column stride: 4 + 1·6 = 10.
		Assert.Equal(10, Module1.VectorCoeffRef(&vector, 4, 1) - d);
		Assert.Equal(17, Module1.StridedMapCoeffRef(&sm, 2, 3) - d);
		// The const and mutable forms give the same address.
		Assert.Equal(17, Module1.StridedMapConstCoeffRef(&sm, 2, 3) - d);
		Assert.Equal(17, Module1.BlockMapCoeffRef(&bm, 2, 3) - d);
		Assert.Equal(17, Module1.RowBlockMapCoeffRef(&rbm, 2, 3) - d);
		Assert.Equal(17, Module1.MapBlockCoeffRef(&mb, 2, 3) - d);
		Assert.Equal(17, Module1.InnerStridedCoeffRef(&ism, 2, 3) - d);
		// Rows step by m_outerStride and columns by m_innerStride: 1·3 + 4·2 = 11.
		Assert.Equal(3 * 1 + 2 * 4, Module1.StridedDestinationCoeffRef(&sd, 1, 4) - d);
		Assert.Equal(5, Module1.SegmentCoeffRef(&seg, 5) - d);
		// Index times the inner stride: 4·3 = 12.
		Assert.Equal(12, Module1.StridedSegmentCoeffRef(&sseg, 4) - d);
		Assert.Equal(7, Module1.CoeffAt((CoeffArray*)d, 7) - d);
	}

	[Fact]
	public void EvaluatorStridesCopyTheInnerStrideOrFixOne()
	{
		BlockEvaluator a = new BlockEvaluator { m_innerStride = 3 };
		RowBlockEvaluator b = new RowBlockEvaluator { m_innerStride = 3 };
		VectorBlockEvaluator c = new VectorBlockEvaluator { m_innerStride = 3 };
		MapEvaluator e = new MapEvaluator { m_innerStride = 3 };
		RowMapEvaluator f = new RowMapEvaluator { m_innerStride = 3 };
		ColMapEvaluator g = new ColMapEvaluator { m_innerStride = 3 };
		SegmentEvaluator h = new SegmentEvaluator { m_innerStride = 3 };
		InnerVectorEvaluator i = new InnerVectorEvaluator { m_innerStride = 3 };
		StridedSegmentEvaluator j = new StridedSegmentEvaluator { m_innerStride = 3 };
		Module1.InitBlockEvaluatorStride(&a);
		Module1.InitRowBlockEvaluatorStride(&b);
		Module1.InitVectorBlockEvaluatorStride(&c);
		Module1.InitMapEvaluatorStride(&e);
		Module1.InitRowMapEvaluatorStride(&f);
		Module1.InitColMapEvaluatorStride(&g);
		Module1.InitSegmentEvaluatorStride(&h);
		Module1.InitInnerVectorEvaluatorStride(&i);
		Module1.InitStridedSegmentEvaluatorStride(&j);
		// The first seven calls copy m_innerStride (3) into m_outerStride. InnerVector and
		// StridedSegment set it to 1 whatever their inner stride.
		Assert.Equal(new[] { 3, 3, 3, 3, 3, 3, 3, 1, 1 }, new[] { a.m_outerStride, b.m_outerStride, c.m_outerStride, e.m_outerStride, f.m_outerStride, g.m_outerStride, h.m_outerStride, i.m_outerStride, j.m_outerStride });
		DenseMatrix m = new DenseMatrix { m_rows = 4 };
		NestedXprHolder holder = new NestedXprHolder { m_xpr = &m };
		// NestedOuterStride gives the nested matrix's row count, 4.
		Assert.Equal(4, Module1.NestedOuterStride(&holder));
	}

	[Fact]
	public void BlocksSegmentsMapsAndBindingsPointIntoTheirMatrix()
	{
		double* d = stackalloc double[40];
		DenseMatrix m = new DenseMatrix { m_data = d, m_rows = 10, m_cols = 4 };
		BlockImpl block;
		VectorBlockImpl vectorBlock;
		// On a 10x4 matrix, MakeBlock(2, 3) starts at d + 2 + 3·10 = d + 32 and MakeVectorBlock(1,
		// 2) at d + 1 + 2·10 = d + 21. Both keep the row count 10 as outer stride and point m_xpr
		// at m.
		Module1.MakeBlock(&m, &block, 2, 3);
		Module1.MakeVectorBlock(&m, &vectorBlock, 1, 2);
		Assert.True(block.m_data == d + 32 && block.m_xpr == (DenseStorage*)&m && block.m_outerStride == 10);
		Assert.True(vectorBlock.m_data == d + 21 && vectorBlock.m_xpr == (DenseStorage*)&m && vectorBlock.m_outerStride == 10);
		Vector3d v3;
		Vector3Segment s3;
		Vector2Segment s2;
		Module1.InitVector3Segment(&s3, &v3, 0, 3);
		// A segment's m_data is its vector's address plus the start, here d + 1. Its m_xpr is the
		// vector itself.
		Module1.InitVector2Segment(&s2, (Vector2d*)d, 1, 2);
		Assert.True(s3.m_data == (double*)&v3 && s3.m_xpr == &v3 && s3.m_size == 3);
		Assert.True(s2.m_data == d + 1 && s2.m_xpr == (Vector2d*)d && s2.m_size == 2);
		VectorMap vm;
		RowMajorMap rm;
		Module1.InitVectorMap(&vm, d, 5);
		Module1.InitRowMajorMap(&rm, d, 4);
		Assert.True(vm.m_data == d && vm.m_size == 5 && rm.m_data == d && rm.m_cols == 4);
		double scalar = 2;
		MatrixRef matrixRef;
		ScaledMatrix scaled;
		Module1.InitScaledMatrix(&scaled, &scalar, &matrixRef);
		// Changing scalar after InitScaledMatrix must not reach scaled: the factor is stored by
		// value, the matrix by address.
		scalar = 5;
		Assert.True(scaled.m_scalar == 2 && scaled.m_matrix == &matrixRef);
		MatrixEvaluator evaluator;
		MatrixHolder holder;
		MatrixRefHolder refHolder;
		MatrixXprHolder xprHolder;
		// BindEvaluator points the holder at the evaluator itself, read as a MatrixXd.
		Module1.BindEvaluator(&evaluator, &holder);
		Module1.BindMatrixRef(&matrixRef, &refHolder);
		Module1.BindMatrixXpr((MatrixXpr*)&m, &xprHolder);
		Assert.True(holder.m_matrix == (MatrixXd*)&evaluator && refHolder.m_matrix == &matrixRef && xprHolder.m_xpr == (MatrixXpr*)&m);
		MatrixXd nested = new MatrixXd { m_rows = 3, m_cols = 7 };
		TransposeXpr transpose = new TransposeXpr { m_matrix = &nested };
		// A transpose's rows are its nested matrix's columns: 7 for a 3x7 matrix.
		Assert.Equal(7, Module1.TransposeRows(&transpose));
	}

	[Fact]
	public void ProductsMultiplyRowsByColumns()
	{
		// Column-major 3x2 lhs with rows (1, 2), (3, 4), (5, 6).
		double* lhs = stackalloc double[] { 1, 3, 5, 2, 4, 6 };
		double* rhs = stackalloc double[] { 3, 4 };
		double* result = stackalloc double[3];
		BinaryEvaluator binary = new BinaryEvaluator { m_lhs = new LhsEvaluator { m_data = lhs, m_outerStride = 3 }, m_rhs = (Vector2d*)rhs };
		VectorXd dst = new VectorXd { m_data = result, m_rows = 3 };
		// Column-major with outer stride 3, each result is lhs(i, 0)·3 + lhs(i, 1)·4. That gives
		// 1·3 + 2·4 = 11, 3·3 + 4·4 = 25 and 5·3 + 6·4 = 39.
		Module1.MultiplyMatrixVector(&dst, &binary);
		Assert.Equal(new double[] { 11, 25, 39 }, new[] { result[0], result[1], result[2] });

		// a is [[1, 2], [3, 4]], stored by columns as 1, 3, 2, 4.
		MatrixXd a = new MatrixXd { m_data = (double*)Module1._aligned_malloc(32, 16), m_rows = 2, m_cols = 2 };
		MatrixXd b = new MatrixXd { m_data = rhs, m_rows = 2, m_cols = 1 };
		MatrixXd r = new MatrixXd { m_data = (double*)Module1._aligned_malloc(8, 16), m_rows = 1, m_cols = 1 };
		a.m_data[0] = 1; a.m_data[1] = 3; a.m_data[2] = 2; a.m_data[3] = 4;
		ProductEvaluator product = new ProductEvaluator { m_lhs = &a, m_rhs = &b };
		MatrixHolder holder = new MatrixHolder { m_matrix = &r };
		// The product goes in one byte above its address, the one-byte view that the callee reads
		// back below. The call returns the holder's matrix.
		Assert.True(Module1.EvaluateProductInto(&holder, (ProductXpr*)((byte*)&product + 1)) == &r);
		// a·b = (1·3 + 2·4, 3·3 + 4·4) = (11, 25), so r, which was 1x1, takes the 2x1 shape.
		Assert.Equal(new double[] { 2, 1, 11, 25 }, new[] { r.m_rows, r.m_cols, r.m_data[0], r.m_data[1] });
		// a = a * a, into its own storage.
		product.m_rhs = &a;
		holder.m_matrix = &a;
		Module1.EvaluateProductInto(&holder, (ProductXpr*)((byte*)&product + 1));
		// a·a by columns: 1·1 + 2·3 = 7, 3·1 + 4·3 = 15, 1·2 + 2·4 = 10 and 3·2 + 4·4 = 22. These
		// values are right only if the product is formed before a's storage is overwritten.
		Assert.Equal(new double[] { 7, 15, 10, 22 }, new[] { a.m_data[0], a.m_data[1], a.m_data[2], a.m_data[3] });
		// An empty product into an empty matrix leaves it empty.
		MatrixXd e = new MatrixXd { m_rows = 0, m_cols = 2 };
		product.m_lhs = &e;
		holder.m_matrix = &e;
		Module1.EvaluateProductInto(&holder, (ProductXpr*)((byte*)&product + 1));
		// 0x2 times 2x2 is 0x2, so the size is 0 before and after, and m_data stays null.
		Assert.True(e.m_data == null && e.m_rows == 0 && e.m_cols == 2);
		// a still holds the block made above, since a·a kept its size. r holds whatever block it
		// has after taking its new shape.
		Module1._aligned_free(a.m_data);
		Module1._aligned_free(r.m_data);
	}

	[Fact]
	public void Vector2sAreBuiltFromQuotientScaledBlockAndNullary()
	{
		double* data = stackalloc double[] { 6, 9, 1.5, -2 };
		double* v = stackalloc double[2];
		QuotientOperand quotient = new QuotientOperand { m_data = data, m_divisor = 3 };
		// Each coefficient is divided by m_divisor: 6 / 3 = 2 and 9 / 3 = 3. The call returns v as
		// a Vector2d.
		Assert.True(Module1.ConstructFromQuotient((Vector2Base*)v, (QuotientXpr*)((byte*)&quotient + 1)) == (Vector2d*)v);
		Assert.Equal(new double[] { 2, 3 }, new[] { v[0], v[1] });
		MatrixRef matrixRef = new MatrixRef { m_data = data + 2 };
		ScaledMatrix scaled = new ScaledMatrix { m_matrix = &matrixRef, m_scalar = 2 };
		// 2·(1.5, −2) = (3, −4), read through matrixRef from data + 2.
		Module1.ConstructFromScaled((Vector2Base*)v, (ScaledVectorXpr*)((byte*)&scaled + 1));
		Assert.Equal(new double[] { 3, -4 }, new[] { v[0], v[1] });
		DenseMatrix m = new DenseMatrix { m_data = data, m_rows = 2, m_cols = 2 };
		VectorBlockImpl block;
		// Column 1 of the 2x2 matrix starts at data + 0 + 1·2, so the block reads 1.5 and −2. The
		// block is passed at its own address, not one byte above.
		Module1.MakeVectorBlock(&m, &block, 0, 1);
		Module1.ConstructFromBlock((Vector2Base*)v, (BlockExpr*)&block);
		Assert.Equal(new double[] { 1.5, -2 }, new[] { v[0], v[1] });
		NullaryFunctor constant = new NullaryFunctor { m_other = 2.5 };
		Module1.ConstructFromNullary((Vector2Base*)v, (NullaryExpr*)&constant);
		Assert.Equal(new double[] { 2.5, 2.5 }, new[] { v[0], v[1] });
	}

	[Fact]
	public void AssignmentKernelsWriteTheirRangeOnly()
	{
		double* s = stackalloc double[] { 1, 2, 3, 4 };
		double* t = stackalloc double[8];
		SourceEvaluator source = new SourceEvaluator { m_data = s };
		DestinationEvaluator destination = new DestinationEvaluator { m_data = t };
		// The range runs from start up to end, end excluded. (3, 1) writes nothing, and (1, 3)
		// copies indices 1 and 2.
		Module1.CopyLinearRange(&source, &destination, 3, 1);
		Module1.CopyLinearRange(&source, &destination, 1, 3);
		Assert.Equal(new double[] { 0, 2, 3, 0 }, Read(t, 4));

		ScaledSource scaled = new ScaledSource { m_data = s, m_scalar = 2 };
		SubtractDestination subtractDestination = new SubtractDestination { m_data = t };
		SubtractKernel subtract = new SubtractKernel { m_destination = &subtractDestination };
		// t[k] −= 2·s[k] for k = 1 and 2: 2 − 4 = −2 and 3 − 6 = −3. The scaled source goes in at
		// its own address.
		Module1.SubtractScaledRange((NestedExprImpl*)&scaled, &subtract, 1, 3);
		Assert.Equal(new double[] { 0, -2, -3, 0 }, Read(t, 4));

		StridedDestination stridedDestination = new StridedDestination { m_data = t, m_innerStride = 3 };
		StridedSubtractKernel strided = new StridedSubtractKernel { m_destination = &stridedDestination };
		StridedScaledSource stridedSource = new StridedScaledSource { m_data = s, m_scalar = 2 };
		// One coefficient at index 1: the destination steps by its inner stride to t[3], and the
		// source reads s[1], so t[3] = 0 − 2·2 = −4.
		Module1.SubtractScaledStridedCoeff(&strided, 1, (StridedScaledSourceXpr*)((byte*)&stridedSource + 1));
		Assert.Equal(new double[] { 0, -2, -3, -4 }, Read(t, 4));

		NullaryFunctor constant = new NullaryFunctor { m_other = 7 };
		NullaryKernel nullary = new NullaryKernel { m_data = t };
		Module1.AssignNullaryRange((CwiseSourceImpl*)&constant, &nullary, 0, 2);
		ColumnSource column = new ColumnSource { m_data = s };
		ColumnKernel columnKernel = new ColumnKernel { m_data = t };
		// After 7 goes into t[0] and t[1], indices 2 and 3 copy s[2] and s[3] into t[2] and t[3].
		Module1.CopyColumnRange(&column, &columnKernel, 2, 4);
		Assert.Equal(new double[] { 7, 7, 3, 4 }, Read(t, 4));

		ReplicateEvaluator replicate = new ReplicateEvaluator { m_nested = new HeapStorage { m_data = s, m_rows = 3 } };
		ReplicateAssignment assignment = new ReplicateAssignment { m_data = t, m_rows = 4, m_cols = 2 };
		// t[4j + i] = s[i mod 3] over a 4x2 destination, so each column reads 1, 2, 3 and then
		// wraps to 1.
		Module1.AssignReplicate(&assignment, &replicate);
		Assert.Equal(new double[] { 1, 2, 3, 1, 1, 2, 3, 1 }, Read(t, 8));
	}

	[Fact]
	public void PacketsStoreBothLanesAndReduceToTheirSum()
	{
		double* p = stackalloc double[] { 1.5, 2.5 };
		double* t = stackalloc double[16];
		// The two lanes reduce to their sum, 1.5 + 2.5 = 4.
		Assert.Equal(4, Module1.SumOpRedux(null, (__m128d*)p));
		DenseDestination dense = new DenseDestination { m_data = t };
		VectorDestination vector = new VectorDestination { m_data = t + 2 };
		BlockDestination block = new BlockDestination { m_outerStride = 5, m_data = t };
		StridedBlock strided = new StridedBlock { m_data = t };
		NestedDestination nested = new NestedDestination { m_data = t };
		SubtractDestination subtract = new SubtractDestination { m_data = t + 1 };
		ComplexDestination complex = new ComplexDestination { m_data = (std.ComplexDouble*)t };
		Module1.StoreDensePacket(&dense, 0, (__m128d*)p);
		Module1.StoreVectorPacket(&vector, 0, (__m128d*)p);
		// Row 1 plus column 1 times outer stride 5 gives index 6, so the packet fills t[6] and
		// t[7].
		Module1.StoreBlockPacket(&block, 1, 1, (__m128d*)p);
		// The block's m_outerStride is left 0, and index 8 fills t[8] and t[9].
		Module1.StoreStridedPacket(&strided, 8, (__m128d*)p);
		Module1.StoreNestedPacket(&nested, 12, (__m128d*)p);
		// m_data is t + 1, so index 9 lands on t[10] and t[11]. The expected values show the
		// packet stored, not subtracted.
		Module1.StoreSubtractPacket(&subtract, 9, (__m128d*)p);
		// Each complex is two doubles, so complex index 7 fills t[14] and t[15].
		Module1.StoreComplexAt(&complex, 7, (Packet1cd*)p);
		// The stores cover t[0..3] and t[6..15], leaving only t[4] and t[5] at 0.
		Assert.Equal(new[] { 1.5, 2.5, 1.5, 2.5, 0, 0, 1.5, 2.5, 1.5, 2.5, 1.5, 2.5, 1.5, 2.5, 1.5, 2.5 }, Read(t, 16));
	}

	[Fact]
	public void ScalarFunctorsComputeTheirOperation()
	{
		double x = -3, y = 4;
		// −3 + 4 = 1 and −3·4 = −12. Square gives 9, Conjugate leaves a real value as −3, and
		// ConstantZero gives 0 whatever its argument.
		Assert.Equal(1, Module1.SumOpCall(null, &x, &y));
		Assert.Equal(-12, Module1.ProductOpCall(null, &x, &y));
		Assert.Equal(9, Module1.Square(&x));
		Assert.Equal(-3, Module1.Conjugate(&x));
		Assert.Equal(0, Module1.ConstantZero(&x));
	}

	[Fact]
	public void ReleaseFreesEachEvaluatorsAlignedBlock()
	{
		// Each evaluator holds one block from Temp. Apart from the reset checked below, the test
		// only requires every release to run without faulting.
		ProductEvaluator product = new ProductEvaluator { m_temp = Temp() };
		BinaryEvaluator binary = new BinaryEvaluator { m_temp = Temp() };
		SumEvaluator sum = new SumEvaluator { m_nested = new OwnedStorage { m_data = Temp().m_data } };
		ReplicateEvaluator replicate = new ReplicateEvaluator { m_nested = new HeapStorage { m_data = Temp().m_data } };
		SumVisitor sumVisitor = new SumVisitor { m_temp = Temp() };
		MaxCoeffVisitor maxVisitor = new MaxCoeffVisitor { m_temp = Temp() };
		MinCoeffVisitor minVisitor = new MinCoeffVisitor { m_temp = Temp() };
		ReduxVisitor reduxVisitor = new ReduxVisitor { m_temp = Temp() };
		NestedEvaluator nested = new NestedEvaluator { m_data = Temp().m_data, m_size = 2 };
		Module1.ReleaseProductEvaluator(&product);
		Module1.ReleaseBinaryEvaluator(&binary);
		Module1.ReleaseSumEvaluator(&sum);
		Module1.ReleaseReplicateEvaluator(&replicate);
		Module1.ReleaseSumVisitor(&sumVisitor);
		Module1.ReleaseMaxCoeffVisitor(&maxVisitor);
		Module1.ReleaseMinCoeffVisitor(&minVisitor);
		Module1.ReleaseReduxVisitor(&reduxVisitor);
		Module1.ReleaseNestedEvaluator(&nested);
		// ResetNestedEvaluator returns its argument, with m_data null and m_size 0.
		Assert.True(Module1.ResetNestedEvaluator(&nested) == &nested && nested.m_data == null && nested.m_size == 0);
		// A reset evaluator holds null, which a second release ignores.
		Module1.ReleaseNestedEvaluator(&nested);
	}

	private static MatrixXd Temp()
	{
		// Two doubles, 16-byte aligned, shaped as a 2x1 matrix.
		return new MatrixXd { m_data = (double*)Module1._aligned_malloc(16, 16), m_rows = 2, m_cols = 1 };
	}

	private static double[] Read(double* data, int count)
	{
		double[] values = new double[count];
		// Marshal.Copy moves count doubles from native memory into a managed array, so
		// Assert.Equal can compare whole sequences.
		System.Runtime.InteropServices.Marshal.Copy((System.IntPtr)data, values, 0, count);
		return values;
	}
}
