// Stand-in for the parts of Eigen that Module1 uses: dense matrix expressions as raw structs,
// with the fields that Module1 names, laid out so that each of its casts lands on the field it
// reads; and the functions its kernels call. A pointer one byte above an object is that object
// seen through a one-byte view: the callee reads one byte below it.
using System.Runtime.InteropServices;
using Eigen;
using Eigen.@internal;

namespace Eigen
{
	// Column-major dense matrices and the views of one, all laid out as MatrixXd.
	internal unsafe struct MatrixXd
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct DenseMatrix
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct MatrixWrapper
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct RowMajorMap
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct MatrixRef
	{
		internal double* m_data;
	}

	// Dense column vectors.
	internal unsafe struct VectorXd
	{
		internal double* m_data;
		internal int m_rows;
	}

	internal unsafe struct VectorXdStorage
	{
		internal double* m_data;
		internal int m_rows;
	}

	internal unsafe struct ResultXpr
	{
		internal double* m_data;
		internal int m_rows;
	}

	internal unsafe struct ResultExpr
	{
		internal double* m_data;
		internal int m_rows;
	}

	internal unsafe struct VectorMap
	{
		internal double* m_data;
		internal int m_size;
	}

	// Fixed-size vectors: two doubles, three doubles.
	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct Vector2d
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct Vector2Base
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct PlainObjectBase
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct Vector2Product
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct Vector3d
	{
	}

	[StructLayout(LayoutKind.Sequential, Size = 24)]
	internal struct Vector3Expr
	{
	}

	// Blocks, segments and maps.
	internal unsafe struct Vector2Segment
	{
		internal double* m_data;
		internal Vector2d* m_xpr;
		internal int m_size;
	}

	internal unsafe struct Vector3Segment
	{
		internal double* m_data;
		internal Vector3d* m_xpr;
		internal int m_size;
	}

	internal unsafe struct BlockImpl
	{
		internal double* m_data;
		internal DenseStorage* m_xpr;
		internal int m_outerStride;
	}

	internal unsafe struct VectorBlockImpl
	{
		internal double* m_data;
		internal DenseStorage* m_xpr;
		internal int m_outerStride;
	}

	internal struct BlockXpr
	{
		internal int m_outerStride;
	}

	internal struct VectorBlockXpr
	{
		internal int m_outerStride;
	}

	internal struct ColumnMap
	{
		internal int m_outerStride;
	}

	internal struct InnerStridedMapBase
	{
		internal int m_outerStride;
	}

	internal unsafe struct InnerStridedMap
	{
		internal int m_outerStride;
		internal double* m_data;
	}

	internal unsafe struct StridedBlock
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct StridedMap
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct BlockMap
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct RowBlockMap
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct MapBlock
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct NestedXprHolder
	{
		internal DenseMatrix* m_xpr;
	}

	internal unsafe struct StridedMatrixView
	{
		internal DenseMatrix* m_xpr;
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct SegmentMap
	{
		internal double* m_data;
	}

	internal unsafe struct DenseData
	{
		internal double* m_data;
	}

	internal unsafe struct StridedSegmentMap
	{
		internal double* m_data;
		internal int m_innerStride;
	}

	internal struct ColSegment
	{
		internal int m_size;
	}

	internal struct ReplicateXpr
	{
		internal int m_rows;
	}

	// Expressions over other expressions.
	internal unsafe struct TransposeBase
	{
		internal MatrixXd* m_matrix;
	}

	internal unsafe struct TransposeXpr
	{
		internal MatrixXd* m_matrix;
	}

	internal unsafe struct ScaledMatrix
	{
		internal MatrixRef* m_matrix;
		internal double m_scalar;
	}

	internal unsafe struct QuotientOperand
	{
		internal double* m_data;
		internal double m_divisor;
	}

	internal struct ExprBase
	{
		internal ExprLhsEvaluator m_lhs;
		internal ExprFunctor m_functor;
		internal int m_cols;
	}

	internal struct CwiseProductImpl
	{
		internal CwiseLhsEvaluator m_lhs;
		internal CwiseFunctor m_functor;
		internal int m_cols;
	}

	internal unsafe struct MatrixHolder
	{
		internal MatrixXd* m_matrix;
	}

	internal unsafe struct MatrixRefHolder
	{
		internal MatrixRef* m_matrix;
	}

	internal unsafe struct MatrixXprHolder
	{
		internal MatrixXpr* m_xpr;
	}

	internal struct JacobiRotation
	{
		internal double m_c;
		internal double m_s;
	}

	// Tags: no fields of their own; reached through casts, or held as empty fields.
	internal struct MatrixXpr
	{
	}

	internal struct DenseCoeffsBase
	{
	}

	internal struct InnerPanel
	{
	}

	internal struct NestedExpr
	{
	}

	internal struct NestedExprImpl
	{
	}

	internal struct LazyExpr
	{
	}

	internal struct LazyExprImpl
	{
	}

	internal struct Vector2SegmentXpr
	{
	}

	internal struct ExprWrapper
	{
	}

	internal struct CoeffArray
	{
	}

	internal struct FixedArray
	{
	}

	internal struct SelfExpr
	{
	}

	internal struct ColumnXpr
	{
	}

	internal struct CwiseProduct
	{
	}

	internal struct CwiseSource
	{
	}

	internal struct CwiseSourceImpl
	{
	}

	internal struct CwiseUnaryXpr
	{
	}

	internal struct CwiseUnaryImpl
	{
	}

	internal struct UnaryOp
	{
	}

	internal struct UnaryOpBase
	{
	}

	internal struct BinaryOp
	{
	}

	internal struct Transposed
	{
	}

	internal struct TransposedImpl
	{
	}

	internal struct SourceXpr
	{
	}

	internal struct SegmentXpr
	{
	}

	internal struct MapXpr
	{
	}

	internal struct InnerVectorXpr
	{
	}

	internal struct ReplicateImpl
	{
	}

	internal struct QuotientXpr
	{
	}

	internal struct ScaledVectorXpr
	{
	}

	internal struct ScaledExprBase
	{
	}

	internal struct ScaledSourceXpr
	{
	}

	internal struct StridedScaledSourceXpr
	{
	}

	internal struct ProductXpr
	{
	}

	internal struct BlockExpr
	{
	}

	internal struct NullaryExpr
	{
	}

	internal struct NullaryOp
	{
	}

	internal struct NullarySource
	{
	}

	internal struct SourceKernel
	{
	}

	internal struct ColumnKernelSource
	{
	}

	internal struct ExprLhsEvaluator
	{
	}

	internal struct ExprFunctor
	{
	}

	internal struct CwiseLhsEvaluator
	{
	}

	internal struct CwiseFunctor
	{
	}
}

namespace Eigen.@internal
{
	// Storage and evaluators: evaluators are laid out as m_data, m_innerStride, m_outerStride.
	internal unsafe struct DenseStorage
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct MatrixEvaluator
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct BlockEvaluatorData
	{
		internal double* m_data;
		internal DenseStorage* m_xpr;
		internal int m_outerStride;
	}

	internal unsafe struct VectorBlockEvaluatorData
	{
		internal double* m_data;
		internal DenseStorage* m_xpr;
		internal int m_outerStride;
	}

	internal unsafe struct BlockEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct RowBlockEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct VectorBlockEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct InnerVectorEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct MapEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct RowMapEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct ColMapEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct SegmentEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct StridedSegmentEvaluator
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct StridedDestination
	{
		internal double* m_data;
		internal int m_innerStride;
		internal int m_outerStride;
	}

	internal unsafe struct LhsEvaluator
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct LhsCoeffAccess
	{
		internal double* m_data;
		internal int m_outerStride;
	}

	internal unsafe struct HeapStorage
	{
		internal double* m_data;
		internal int m_rows;
	}

	internal unsafe struct OwnedStorage
	{
		internal double* m_data;
	}

	internal unsafe struct NestedEvaluator
	{
		internal double* m_data;
		internal int m_size;
	}

	internal struct NestedEvaluatorHolder
	{
		internal DenseCoeffsBase m_evaluator;
	}

	internal unsafe struct NestedDestination
	{
		internal double* m_data;
		internal DenseCoeffsBase m_evaluator;
	}

	// Evaluators that own a temporary, whose m_data comes from _aligned_malloc.
	internal unsafe struct BinaryEvaluator
	{
		internal MatrixXd m_temp;
		internal LhsEvaluator m_lhs;
		internal Vector2d* m_rhs;
	}

	internal unsafe struct ProductEvaluator
	{
		internal MatrixXd m_temp;
		internal MatrixXd* m_lhs;
		internal MatrixXd* m_rhs;
	}

	internal struct SumEvaluator
	{
		internal MatrixXd m_lhs;
		internal Vector2d m_rhs;
		internal OwnedStorage m_nested;
	}

	internal struct ReplicateEvaluator
	{
		internal HeapStorage m_nested;
	}

	internal struct SumVisitor
	{
		internal MatrixXd m_temp;
	}

	internal struct MaxCoeffVisitor
	{
		internal MatrixXd m_temp;
	}

	internal struct MinCoeffVisitor
	{
		internal MatrixXd m_temp;
	}

	internal struct ReduxVisitor
	{
		internal MatrixXd m_temp;
	}

	internal struct SumReduxEvaluator
	{
		internal MatrixXd m_temp;
	}

	internal struct MaxReduxEvaluator
	{
		internal MatrixXd m_temp;
	}

	internal struct MinReduxEvaluator
	{
		internal MatrixXd m_temp;
	}

	internal struct GenericReduxEvaluator
	{
		internal MatrixXd m_temp;
	}

	// Assignment kernels: destinations and sources.
	internal unsafe struct ReplicateAssignment
	{
		internal double* m_data;
		internal int m_rows;
		internal int m_cols;
	}

	internal unsafe struct DenseDestination
	{
		internal double* m_data;
	}

	internal unsafe struct VectorDestination
	{
		internal double* m_data;
	}

	internal unsafe struct SubtractDestination
	{
		internal double* m_data;
	}

	internal unsafe struct DestinationEvaluator
	{
		internal double* m_data;
	}

	internal unsafe struct SourceEvaluator
	{
		internal double* m_data;
	}

	internal unsafe struct ColumnSource
	{
		internal double* m_data;
	}

	internal unsafe struct ColumnKernel
	{
		internal double* m_data;
	}

	internal unsafe struct NullaryKernel
	{
		internal double* m_data;
	}

	internal unsafe struct ComplexDestination
	{
		internal std.ComplexDouble* m_data;
	}

	internal unsafe struct BlockDestination
	{
		internal int m_outerStride;
		internal double* m_data;
	}

	internal unsafe struct SubtractKernel
	{
		internal SubtractDestination* m_destination;
	}

	internal unsafe struct StridedSubtractKernel
	{
		internal StridedDestination* m_destination;
	}

	internal unsafe struct ScaledSource
	{
		internal double* m_data;
		internal double m_scalar;
	}

	internal unsafe struct StridedScaledSource
	{
		internal double* m_data;
		internal double m_scalar;
	}

	// Functors and packets.
	internal struct NullaryFunctor
	{
		internal double m_other;
	}

	[StructLayout(LayoutKind.Sequential, Size = 16)]
	internal struct Packet1cd
	{
	}

	// Tags: no fields of their own; reached through casts, or held as empty fields.
	internal struct false_type
	{
	}

	internal struct EvaluatorTraits
	{
	}

	internal struct ScalarSumOp
	{
	}

	internal struct ScalarProductOp
	{
	}
}

// SSE2's two-double packet.
[StructLayout(LayoutKind.Sequential, Size = 16)]
internal struct __m128d
{
}

internal unsafe partial class Module1
{
	/// <summary>
	/// Column-major: the outer stride is the row count.
	/// </summary>
	internal static int MatrixOuterStride(DenseMatrix* a)
	{
		return a->m_rows;
	}

	/// <summary>
	/// A transpose's rows are its nested matrix's columns.
	/// </summary>
	internal static int NestedRows(TransposeBase* a)
	{
		return MatrixCols(a->m_matrix);
	}

	internal static double* LhsCoeff(LhsCoeffAccess* lhs, int row, int col)
	{
		return lhs->m_data + (lhs->m_outerStride * col + row);
	}

	/// <summary>
	/// result = lhs * rhs. The product is formed apart first, so result may be either operand.
	/// result takes the product's shape, with new aligned storage when its size changes.
	/// </summary>
	internal static void EvaluateProduct(MatrixXd* result, ProductEvaluator* product)
	{
		MatrixXd* lhs = product->m_lhs;
		MatrixXd* rhs = product->m_rhs;
		int rows = lhs->m_rows;
		int cols = rhs->m_cols;
		double[] values = new double[rows * cols];
		for(int j = 0; j < cols; j++)
		{
			for(int i = 0; i < rows; i++)
			{
				for(int k = 0; k < lhs->m_cols; k++)
				{
					values[rows * j + i] += lhs->m_data[lhs->m_rows * k + i] * rhs->m_data[rhs->m_rows * j + k];
				}
			}
		}
		if(result->m_rows * result->m_cols != rows * cols)
		{
			_aligned_free(result->m_data);
			result->m_data = (double*)_aligned_malloc((uint)(rows * cols * sizeof(double)), 16);
		}
		result->m_rows = rows;
		result->m_cols = cols;
		for(int k = 0; k < rows * cols; k++)
		{
			result->m_data[k] = values[k];
		}
	}

	internal static void CallAssignNullary(PlainObjectBase* dst, int func, int tag, NullaryExpr* src)
	{
		double value = NullaryFunctorOf((NullaryOp*)src)->m_other;
		((double*)dst)[0] = value;
		((double*)dst)[1] = value;
	}

	/// <summary>
	/// src is a two-coefficient block, as MakeVectorBlock makes it.
	/// </summary>
	internal static void CallAssignBlock(PlainObjectBase* dst, int func, int tag, BlockExpr* src)
	{
		double* data = ((VectorBlockImpl*)src)->m_data;
		((double*)dst)[0] = data[0];
		((double*)dst)[1] = data[1];
	}

	internal static void CallAssignScaled(PlainObjectBase* dst, int func, int tag, ScaledVectorXpr* src)
	{
		ScaledMatrix* scaled = ScaledMatrixOf((ScaledExprBase*)src);
		for(int k = 0; k < 2; k++)
		{
			((double*)dst)[k] = scaled->m_scalar * scaled->m_matrix->m_data[k];
		}
	}

	internal static void AssignCoeffLinear(DestinationEvaluator* dst, int index, SourceKernel* src)
	{
		dst->m_data[index] = SourceEvaluatorOf((SourceXpr*)src)->m_data[index];
	}

	internal static void AssignColumnCoeff(ColumnKernel* dst, int index, ColumnKernelSource* src)
	{
		dst->m_data[index] = ColumnSourceOf((ColumnXpr*)src)->m_data[index];
	}

	internal static void AssignNullaryCoeff(NullaryKernel* dst, int index, NullarySource* src)
	{
		dst->m_data[index] = NullaryFunctorOf((NullaryOp*)src)->m_other;
	}

	/// <summary>
	/// dst(i, j) = nested[i mod nested rows] over all of dst.
	/// </summary>
	internal static void RunReplicateAssignment(ReplicateAssignment* dst, ReplicateEvaluator* src)
	{
		HeapStorage* nested = &src->m_nested;
		for(int j = 0; j < dst->m_cols; j++)
		{
			for(int i = 0; i < dst->m_rows; i++)
			{
				// The nested storage is read as a single column: every column of dst repeats
				// nested[0 .. rows − 1]. Eigen's Replicate also wraps the column index, reading
				// nested column j mod its column count, so the two differ only when the nested
				// expression has more than one column.
				dst->m_data[dst->m_rows * j + i] = nested->m_data[i % nested->m_rows];
			}
		}
	}

	internal static double PacketSum(__m128d* a)
	{
		return ((double*)a)[0] + ((double*)a)[1];
	}

	internal static void StoreUnaligned(double* to, __m128d* from)
	{
		to[0] = ((double*)from)[0];
		to[1] = ((double*)from)[1];
	}

	internal static void StoreUnalignedComplex(double* to, __m128d* from)
	{
		StoreUnaligned(to, from);
	}
}
